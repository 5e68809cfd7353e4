/*
 * Keeps licence details in static fields that the static constructor fills once per process. It
 * sets every string but the file path to empty and the state to Invalid. Then, if a .lic file
 * named after the product sits in the base directory, it hands one line of that file to
 * LicenseManager.Validate. IsLicensed, LicenseStatus and LicenseMessage report the state, and the
 * write-only LicenseState property replaces it.
 */
using System;

public partial class LicenseInfo
{
	private static string productName;
	private static string edition;
	private static string licenseKey;
	private static string licenseId;
	private static string licenseToken;
	private static string licenseType;
	private static string licenseClass;
	private static ResultKind state;
	private static string licenseFilePath;
	public static string ProductName
	{
		get
		{
			return productName;
		}
	}
	public static string Edition
	{
		get
		{
			return edition;
		}
		
	}
	public static string LicenseClass
	{
		get
		{
			return licenseClass;
		}
		
	}
	public static string LicenseType
	{
		get
		{
			return licenseType;
		}
		
	}
	public static string LicenseId
	{
		get
		{
			return licenseId;
		}
		
	}
	public static string LicenseKey
	{
		get
		{
			return licenseKey;
		}
		
	}
	public static string LicenseToken
	{
		get
		{
			return licenseToken;
		}
		
	}
	public static string LicenseFilePath
	{
		get
		{
			return licenseFilePath;
		}
		
	}
	public static bool IsLicensed
	{
		get
		{
			return state == ResultKind.None;
		}
	}
	public static ResultKind LicenseState
	{
		set
		{
			state = value;
		}
	}
	public static void Initialize()
	{
	}
	public static bool isRegistered;
	public static bool IsRegistered
	{
		get
		{
			return isRegistered;
		}
		
	}
	public static string LicenseStatus
	{
		get
		{
			// Pair reads as Expired, and every state other than the default value reads as
			// Unlicensed.
			if (state == default(ResultKind))
			{
				return "Licensed";
			}
			if (state == ResultKind.Pair)
			{
				return "Expired";
			}
			return "Unlicensed";
		}
	}
	public static string LicenseMessage
	{
		get
		{
			// Only Single, Invalid and Pair have their own text. The initial Invalid state, left
			// when no file is found, gives the not-found message.
			if (state == ResultKind.Single)
			{
				return "Invalid license key";
			}
			else
			{
				if (state == ResultKind.Invalid)
				{
					return "Not found the license key";
				}
				if (state == ResultKind.Pair)
				{
					return "Expired";
				}
				return "License Error";
			}
		}
	}
	/// <summary>
	/// Validates the licence file beside the program when there is one; without it the state
	/// stays Invalid.
	/// </summary>
	private static void LoadLicense()
	{
		string path = AppPaths.BaseDirectory + productName + ".lic";
		if (System.IO.File.Exists(path))
		{
			ReadLicenseFile(path);
		}
	}
	private static void ReadLicenseFile(string path)
	{
		System.IO.FileInfo file = new System.IO.FileInfo(path);
		// Reads at most two lines. A first line that is blank after trimming makes the second
		// line, untrimmed, the candidate. For example, "  key " yields "key".
		System.IO.StreamReader reader = file.OpenText();
		string line = reader.ReadLine();
		if (line != null)
		{
			line = line.Trim();
			if (line.Length == 0)
			{
				line = reader.ReadLine();
			}
		}
		reader.Close();
		// An empty file, or a blank first line with nothing after it, leaves line null and the
		// state as it was.
		if (line != null)
		{
			LicenseManager.Validate(line);
		}
	}
	static LicenseInfo()
	{
		productName = "Delphi2CS";
		edition = "";
		licenseKey = "";
		licenseId = "";
		licenseToken = "";
		licenseType = "";
		licenseClass = "";
		state = ResultKind.Invalid;
		licenseFilePath = null;
		isRegistered = false;
		isRegistered = false;
		// Runs last so that productName is already set when the licence path is built from it.
		LoadLicense();
	}
	public LicenseInfo()
	{
	}
}
