/*
 * Declares the application services other code relies on: resource dictionaries, localized
 * strings, text and stream resources, theme application, and container setup with type resolution.
 */
namespace Common {
	using System.IO;
	using System.Windows;
using WPF.Themes;

    public interface IApplication {

		ResourceDictionary Resources { get; }

		string GetString(string key);

		string GetTextResource(string url);

		Stream GetResourceStream(string url);

        void ApplyTheme(ResourceDictionary resources, Themes theme);

        void ApplyTheme();

        void ConfigureContainer();

		T Resolve<T>();
	}
}
