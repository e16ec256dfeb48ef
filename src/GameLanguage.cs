/// <summary>
/// The language set in MainConfig; AutoDetect takes the system language.
/// </summary>
public enum GameLanguage
{
    AutoDetect,
    English,
    French,
    German,
    Portuguese,
    Spanish,
    Italian,
    Dutch,
    Polish,
    Czech,
    Russian,
    Japanese
}
