/*
 * Builds the math editor URL from settings, the skin and the UI language.
 */
using System;
using System.Threading;
using Common;

namespace CardboxLearning {
    public class MathEditorViewModel : NotifyPropertyChanged {
		private ISettings settings = null;

		public MathEditorViewModel(ISettings settings) {
			if (settings == null) throw new ArgumentNullException("settings");
			this.settings = settings;
		}

		public string Source {
			get {
				string lang = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
				// Any UI language but German yields en_US; parameters begin with &, so
				// MathEditorUrl should already hold a query.
				return settings.MathEditorUrl
                    + "&style=" + settings.MathEditorSkin.ToString().ToLower()
                    + "&localType=" + (lang == "de" ? "de_DE" : "en_US");
			}
		}
	}
}
