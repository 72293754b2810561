/*
 * Static helpers for translated text with placeholder filling, random picks, array copying, SHA-1
 * hex and unpadded date strings. Every GetTextValue overload goes through the one-argument
 * version, which falls back to the marked key when no translation exists.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using System;
using System.Security.Cryptography;
using System.Text;

public class STools
{
	public static string RandomSelectTranslated(params string[] alternatives)
	{
		// Unity's integer Range excludes the maximum, so the index runs from 0 to Length-1.
		int index = UnityEngine.Random.Range(0, alternatives.Length);
		return GetTextValue(alternatives[index]);
	}

	public static T RandomSelect<T>(params T[] alternatives)
	{
		int index = UnityEngine.Random.Range(0, alternatives.Length);
		return alternatives[index];
	}
	
	public static string GetTextValue(string key)
	{
		string value = LanguageManager.Instance.GetTextValue(key);
		// A missing or empty translation logs an error and returns "** key**", so callers still
		// get text.
		if (value == null || value == string.Empty)
		{
			Debug.LogError("STools.GetTextValue - Translation not found for key '" +key+ "'");
			return "** " + key + "**";
		}
		// A literal backslash-n in a translation becomes a platform newline.
		value = value.Replace("\\n", System.Environment.NewLine);
		return value;
	}

	public static string GetTextValue(string key, string replace1)
	{
		string value = GetTextValue(key);
		if(value == null)
		{
			return null;
		}
		// Plain Replace, not string.Format, so every {0} is replaced and other braces are left
		// alone.
		return value.Replace("{0}", replace1);
	}

	public static string GetTextValue(string key, string replace1, string replace2)
	{
		string value = GetTextValue(key);
		if(value == null)
		{
			return null;
		}
		return value.Replace("{0}", replace1).Replace("{1}", replace2);
	}

	public static string GetTextValue(string key, int intvalue1)
	{
		string value = GetTextValue(key);
		if(value == null)
		{
			return null;
		}
		return value.Replace("{0}", intvalue1.ToString());
	}

	public static string GetTextValue(string key, float number, int decimals)
	{
		string value = GetTextValue(key);
		if(value == null)
		{
			return null;
		}
		// Only 1 or 2 decimals get a fixed format, e.g. 2.5 with 2 gives "2.50"; ToString follows
		// the current culture's decimal separator.
		if(decimals == 1)
		{
			return value.Replace("{0}", number.ToString("0.0"));
		}
		else if(decimals == 2)
		{
			return value.Replace("{0}", number.ToString("0.00"));
		}
		else
		{
			Debug.LogError("unsupported number of decimals: "+decimals);
			return value.Replace("{0}", number.ToString());
		}
	}


	public static T[] AsArray<T>(ICollection<T> collection)
	{
		T[] target = new T[collection.Count];

		int i = 0;
		foreach (T item in collection) {
			target[i++] = item;
		}
		return target;
	}

	public static string sha1(string source)
	{
		// ASCII encoding turns non-ASCII characters into '?' before hashing.
		ASCIIEncoding ae = new ASCIIEncoding();
		
		SHA1 sha = new SHA1CryptoServiceProvider();
		byte[] hash = sha.ComputeHash(ae.GetBytes(source));
		
		// Gives 40 lowercase hex characters.
		string hashString = System.BitConverter.ToString(hash)
			.Replace("-", String.Empty)
				.ToLower();
	
		return hashString;
	}
	
	public static string FormatAsDate(System.DateTime time)
	{
		CultureInfo culture = CultureInfo.InvariantCulture;
		
		int year = culture.Calendar.GetYear(time);
		int month = culture.Calendar.GetMonth(time);
		int day = culture.Calendar.GetDayOfMonth(time);
		
		// Not zero-padded, so months and days 1 to 9 give one digit.
		return year+"-"+month+"-"+day;
	}
	
	public static string FormatAsTimestamp(System.DateTime time)
	{
		return FormatAsDate(time)+" "+time.Hour+":"+time.Minute+":"+time.Second;
	}

}
