/*
 * Lists the named skins selectable through the Skin setting.
 */
namespace Common {

	public enum Skin {
	
		LightGray,
		Tundora,
		Xenmce,
		PepperGrinder,
		Charcoal
	}
}
