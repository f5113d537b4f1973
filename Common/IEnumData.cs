/*
 * Exposes one enum entry's metadata, name, value and checked state, plus change notification.
 */
namespace Common {

	public interface IEnumData {

		EnumMetaData EnumMetaData { get; }
		bool IsChecked { get; set; }
		bool IsFlags { get; }
		string Name { get; }
		int CurrentValue { get; }
		
		void FirePropertyChanged();
	}
}
