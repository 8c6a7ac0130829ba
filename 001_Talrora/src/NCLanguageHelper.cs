/*
 * Compares the device's system language name with each NCLanguage name and returns the match, or
 * English when none matches.
 */
using System;
using UnityEngine;

public class NCLanguageHelper
{
	public static NCLanguage GetCurrentLanguage()
	{
		string device_language = Application.systemLanguage.ToString();
		foreach (string language in Enum.GetNames(typeof(NCLanguage)))
		{
			if (language == device_language)
			{
				return (NCLanguage)Enum.Parse(typeof(NCLanguage), language);
			}
		}
		return NCLanguage.English;
	}
}
