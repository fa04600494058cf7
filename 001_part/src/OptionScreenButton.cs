/// <summary>
/// One entry of the settings list: the paper-slip button and the page it opens.
/// </summary>
[System.Serializable]
public class OptionScreenButton
{
	public OptionsScreenType optionScreenType;
	public UIButtonObject button;
}
