using System;
using UnityEngine;

public static class BuildDetails
{
	/// <summary>
	/// The first access to any property loads all three values together.
	/// </summary>
	public static string Version
	{
		get
		{
			if (!isLoaded)
			{
				LoadBuildDetailsFile ();
			}

			return version;
		}
	}

	public static string BuildNumber
	{
		get
		{
			if (!isLoaded)
			{
				LoadBuildDetailsFile ();
			}

			return buildNumber;
		}
	}

	public static string BuildDate
	{
		get
		{
			if (!isLoaded)
			{
				LoadBuildDetailsFile ();
			}

			return buildDate;
		}
	}

	private static string version;
	private static string buildNumber;
	private static string buildDate;

	private static bool isLoaded = false;


	private static void LoadBuildDetailsFile()
	{
		// build_details must exist in Resources. Otherwise .text on the null result throws.
		string iniFile = Resources.Load<TextAsset>("build_details").text;


		// FindValueForKey throws if a key line is missing, so every key must appear. Only an empty
		// value falls back below.
		version = FindValueForKey("version", iniFile);
		buildNumber = FindValueForKey("build_number", iniFile);
		buildDate = FindValueForKey("build_date", iniFile);

		if (string.IsNullOrEmpty(buildNumber))
		{
			buildNumber = "Local build";
		}

		if (string.IsNullOrEmpty(buildDate))
		{
			// This is the time of the first access, not of the build.
			buildDate = System.DateTime.Now.ToString("d MMM yyyy HH:mm:ss");
		}

		// This is set last, so a throw above leaves the flag false and the next access retries.
		isLoaded = true;
	}


	private static string FindValueForKey (string keyOfValue, string iniFile)
	{
		// Need to replace and undesired line ends with a standardised version
		iniFile = iniFile.Replace ("\r\n", "\n");
		// A lone "\r" is left in place and stays part of the value.
		iniFile = iniFile.Replace ("\n\r", "\n");

		// Split up the lines
		string[] keyValuePairs = iniFile.Split ('\n');

		foreach (string keyValuePair in keyValuePairs)
		{
			// Lines without a key-value pair are skipped
			if (!keyValuePair.Contains ("="))
			{
				continue;
			}

			// Split the key-value pair into the key and value
			string key = keyValuePair.Split ('=')[0];
			string value = keyValuePair.Split ('=')[1];

			// If we've got a key that matches, return it!
			if (key == keyOfValue)
			{
				// The first matching line wins.
				return value;
			}
		}

		// If we can't find it, throw up our hands and leave the Method by throwing an Exception
		throw new Exception ("Could not find value in ini file with key " + keyOfValue);
	}
}
