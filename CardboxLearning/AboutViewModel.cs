/*
 * Backs the About window: its Window getter fetches a window by name from the injected factory and
 * binds this object as its data context, while Version and Usage supply the product version of the
 * running assembly and an RTF resource rendered as a FlowDocument. Application must be set before
 * Usage is read, since the resource stream comes from it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Common;

namespace CardboxLearning {
    public class AboutViewModel : IAboutViewModel {
        private IDynamicWindowFactory windowFactory = null;

        public AboutViewModel(IDynamicWindowFactory windowFactory) {
            if (windowFactory == null) throw new ArgumentNullException("windowFactory");
            this.windowFactory = windowFactory;
        }

        public object Window {
            get {
                // Each read resolves the window again, so DataContext is set on whatever window
                // the factory returns for that call.
                dynamic window = windowFactory.GetWindow("AboutWindow");
                window.DataContext = this;
                return window;
            }
        }

        public string Version {
            get {
                return FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion;
            }
        }

        public FlowDocument Usage {
            get {
                try {
				    using (Stream stream = Application.GetResourceStream("Uri3rdParty")) {
					RichTextBox richTextBox = new RichTextBox();
					richTextBox.Selection.Load(stream, DataFormats.Rtf);
					FlowDocument doc = new FlowDocument();
					doc.Blocks.AddRange(richTextBox.Document.Blocks.ToList());
					return doc;
				    }
				} catch (Exception e) {
					MessageBox.Show(e.Message);
					return null;
				}
            }
        }

        public IApplication Application { private get; set; }
    }
}
