/// <summary>
/// Detected languages; each name must equal an Application.systemLanguage name, or detection falls
/// back to English.
/// </summary>
public enum NCLanguage
{
	English,
	Japanese,
	Korean,
}
