/*
 * Reads conversion settings from Config.xml and type-mapping rules from DynRules.xml in the
 * application base directory into static fields. The rest of the program reads those fields
 * through static properties and lookup methods. LoadConfig must run first: it resets most
 * settings, creates the rule table, parses Config.xml and settles the target version. When no
 * version is given, it detects one from the runtime and the Visual Studio registry keys. It then
 * calls LoadDynamicRules, whose rules overwrite Config.xml rules with the same key. Errors inside
 * the loading try blocks are shown in a message box instead of being thrown.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;

public class ConfigLoader
{
	private static bool initFields = true;
	private static bool destroyToDestructor = false;
	private static string fieldsPrefix = null;
	/// <summary>
	/// 1 is the default, 2 is reported by IsIndexerPropertiesMode and 3 by IsRemoveIndexerProperty.
	/// </summary>
	private static int indexerMode = 1;
	private static ArrayList usingList = null;
	private static bool forceString = false;
	private static bool stubGenerated = false;
	private static int methodStatus = 0;
	private static bool modernRuntime = false;
	/// <summary>
	/// 0 means the version is not settled yet; LoadConfig replaces 0 before it returns.
	/// </summary>
	private static int targetVersion = 0;
	private static Hashtable dynamicRules = null;

	public static void LoadConfig()
	{
		// usingList, targetVersion and modernRuntime are not reset here, so they keep the values
		// left by an earlier call.
		indexerMode = 1;
		forceString = false;
		stubGenerated = false;
		methodStatus = 0;
		fieldsPrefix = null;
		destroyToDestructor = false;
		initFields = true;
		// Keys compare case-insensitively, so "Form" and "form" share one entry and lookups ignore
		// case.
		dynamicRules = new Hashtable(System.Collections.CaseInsensitiveHashCodeProvider.Default, System.Collections.CaseInsensitiveComparer.Default);
		string configFileName = AppPaths.BaseDirectory + "Config.xml";
		try 
		{
			if (File.Exists(configFileName)) 
			{
				XmlDocument xDoc = new XmlDocument();
				// With no resolver, external DTDs or entities named in the file are not fetched.
				xDoc.XmlResolver = null;
				xDoc.Load(configFileName);
				XmlNode root = xDoc.DocumentElement;
				string sTemp = null;
				if (root.HasChildNodes) 
				{
					XmlNode node = root.SelectSingleNode("//Configs/InitFields");
					if(node != null)
					{
						sTemp = node.InnerText;
						// Any text other than "true" turns this off, including empty text; case
						// and surrounding spaces are ignored. An absent element keeps the default
						// true.
						if(sTemp != null && sTemp.Trim().ToLower().Equals("true"))
						{
							initFields = true;
						}
						else
						{
							initFields = false;
						}
					}
					node = root.SelectSingleNode("//Configs/FieldsPrefix");
					if(node != null)
					{
						sTemp = node.InnerText;
						if(sTemp != null && sTemp.Trim().Length > 0)
						{
							fieldsPrefix = sTemp.Trim();
						}
						else
						{
							fieldsPrefix = null;
						}
					}
					node = root.SelectSingleNode("//Configs/DestroyToDestructor");
					if(node != null)
					{
						sTemp = node.InnerText;
						if(sTemp != null && sTemp.Trim().ToLower().Equals("true"))
						{
							destroyToDestructor = true;
						}
						else
						{
							destroyToDestructor = false;
						}
					}
					XmlNodeList nodeList = root.SelectNodes("//AppendUsing/Using");
					if(nodeList != null && nodeList.Count > 0)
					{
						if(usingList == null)
						{
							usingList = new ArrayList();
						}
						foreach(XmlNode xNode in nodeList)
						{
							sTemp = xNode.InnerText;
							if(sTemp != null && sTemp.Trim().Length > 0)
							{
								// The entry is stored untrimmed; blank entries are skipped.
								usingList.Add(sTemp);
							}
						} 
					}
					node = root.SelectSingleNode("//Configs/IndexerProperties");
					if(node != null)
					{
						sTemp = node.InnerText;
						// Text that is not an integer leaves indexerMode at its default of 1.
						try
						{
							int nTemp = Convert.ToInt32(sTemp);
							indexerMode = nTemp;
						}
						catch
						{
						}
					}
					else
					{
						// This element is read only when IndexerProperties is absent: "true"
						// selects mode 3 and anything else selects mode 1.
						node = root.SelectSingleNode("//Configs/RemoveIndexerProperty");
						if(node != null)
						{
							sTemp = node.InnerText;
							if(sTemp != null && sTemp.Trim().ToLower().Equals("true"))
							{
								indexerMode = 3;
							}
							else
							{
								indexerMode = 1;
							}
						}
					}

					XmlNodeList dynList = root.SelectNodes("//DynamicRules/rule");
					if(dynList!=null)
					{
						if(dynamicRules == null)
						{
							dynamicRules = new Hashtable();
						}
						foreach(XmlNode child in dynList)
						{
							// A rule lacking either attribute is skipped, and a later rule with
							// the same d value replaces an earlier one.
							if(child.Attributes["d"] != null && child.Attributes["to"] != null)
							{
								dynamicRules[((XmlNode)child.Attributes["d"]).Value] = new LicenseRecord(((XmlNode)child.Attributes["d"]).Value, ((XmlNode)child.Attributes["to"]).Value);
							}
						}
					}

					node = root.SelectSingleNode("//Configs/ForceString");
					if(node != null)
					{
						sTemp = node.InnerText;
						if(sTemp != null && sTemp.Trim().ToLower().Equals("true"))
						{
							forceString = true;
						}
						else
						{
							forceString = false;
						}
					}
					
					node = root.SelectSingleNode("//Configs/TONETVersion");
					if(node != null)
					{
						sTemp = node.InnerText;
						// Only "1" to "4" and "0" are recognized. Other text leaves targetVersion
						// unchanged; if it is still 0, the detection after the try block handles
						// it.
						if(sTemp != null && sTemp.Trim().ToLower().Equals("1"))
						{
							targetVersion = 1;
							modernRuntime = false;
						}
						else if(sTemp != null && sTemp.Trim().ToLower().Equals("2"))
						{
							targetVersion = 2;
							modernRuntime = true;
						}
						else if(sTemp != null && sTemp.Trim().ToLower().Equals("3"))
						{
							targetVersion = 3;
							modernRuntime = true;
						}
						else if(sTemp != null && sTemp.Trim().ToLower().Equals("4"))
						{
							targetVersion = 4;
							modernRuntime = true;
						}
						else if(sTemp != null && sTemp.Trim().ToLower().Equals("0"))
						{
							// Detection works like this: runtime major 4 with the VS 10.0 key
							// gives 4; major 2 with only the 9.0 key gives 3; neither key gives 2.
							// A major below 2 is kept as it is, and modernRuntime is false.
							targetVersion = Environment.Version.Major;
							if(Environment.Version.Major >= 2)
							{
								if(ConfigLoader.HasVisualStudio10)
								{
									targetVersion = 4;
								}
								else if(ConfigLoader.HasVisualStudio9)
								{
									targetVersion = 3;
								}
								else
								{
									targetVersion = 2;
								}
								modernRuntime = true;
							}
							else
							{
								modernRuntime = false;
							}
						}
					}
					else
					{
						targetVersion = Environment.Version.Major;
						if(Environment.Version.Major >= 2)
						{
							if(ConfigLoader.HasVisualStudio10)
							{
								targetVersion = 4;
							}
							else if(ConfigLoader.HasVisualStudio9)
							{
								targetVersion = 3;
							}
							else
							{
								targetVersion = 2;
							}
							modernRuntime = true;
						}
						else
						{
							modernRuntime = false;
						}
					}

					node = root.SelectSingleNode("//Configs/HierarchyStub");
					if(node != null && node.HasChildNodes)
					{
						XmlNodeList childList = node.ChildNodes;
						foreach(XmlNode child in childList)
						{
							string name = child.Name.Trim();
							switch(name)
							{
								case "GeneratedStub":
									sTemp = child.InnerText;
									if(sTemp != null && sTemp.Trim().ToLower().Equals("true"))
									{
										stubGenerated = true;
									}
									else
									{
										stubGenerated = false;
									}
									break;
								case "MethodStatus":
									sTemp = child.InnerText;
									if(sTemp != null && sTemp.Trim() != "")
									{
										// Non-numeric text throws here, and the catch below then
										// skips every element not yet read.
										methodStatus = Convert.ToInt32(sTemp.Trim());
									}
									else
									{
										methodStatus = 0;
									}
									break;
								default:
									break;
							}
						}
					}

				}
				xDoc = null;
			}
		}
		catch (Exception ex) 
		{
			// Settings read before the failure stay in effect, and the version fallback and
			// LoadDynamicRules still run.
			MessageBox.Show(ex.Message);
		}

		// No version was set by Config.xml, so detect it as for a missing TONETVersion element.
		if(targetVersion == 0)
		{
			targetVersion = Environment.Version.Major;
			if(Environment.Version.Major >= 2)
			{
				if(ConfigLoader.HasVisualStudio10)
				{
					targetVersion = 4;
				}
				else if(ConfigLoader.HasVisualStudio9)
				{
					targetVersion = 3;
				}
				else
				{
					targetVersion = 2;
				}
				modernRuntime = true;
			}
			else
			{
				modernRuntime = false;
			}
		}

		// It runs last so that DynRules.xml rules replace Config.xml rules with the same d key.
		LoadDynamicRules();
	}

	public static bool InitFields 
	{
		get 
		{
			return initFields;
		}
	}

	public static bool DestroyToDestructor 
	{
		get 
		{
			return destroyToDestructor;
		}
	}

	public static string FieldsPrefix 
	{
		get 
		{
			// A whitespace-only prefix is also reported as null.
			if(fieldsPrefix == null)
			{
				return null;
			}

			if(fieldsPrefix.Trim().Length == 0)
			{
				return null;
			}

			return fieldsPrefix;
		}
	}

	public static bool IsIndexerPropertiesMode 
	{
		get 
		{
			return indexerMode == 2;
		}
	}

	public static bool IsRemoveIndexerProperty 
	{
		get 
		{
			return indexerMode == 3;
		}
	}

	public static bool StubGenerated 
	{
		get 
		{
			return stubGenerated;
		}
	}

	public static int MethodStatus 
	{
		get 
		{
			return methodStatus;
		}
	}

	public static bool ForceString 
	{
		get 
		{
			return forceString;
		}
	}

	public static bool TargetsModernRuntime 
	{
		get 
		{
			return modernRuntime;
		}
	}

	public static bool TargetsLegacyRuntime 
	{
		get 
		{
			// This is also true before LoadConfig has run, while targetVersion is still 0.
			return targetVersion < 2;
		}
	}

	public static bool TargetsVersion2 
	{
		get 
		{
			return targetVersion == 2;
		}
	}

	public static bool TargetsVersion3 
	{
		get 
		{
			return targetVersion == 3;
		}
	}

	public static bool TargetsVersion4 
	{
		get 
		{
			return targetVersion == 4;
		}
	}

	/// <summary>
	/// Each read queries the registry again; nothing is cached.
	/// </summary>
	public static bool HasVisualStudio9
	{
		get 
		{
			return IsVisualStudioInstalled("9.0");
		}
	}

	public static bool HasVisualStudio10
	{
		get 
		{
			return IsVisualStudioInstalled("10.0");
		}
	}

	private static bool IsVisualStudioInstalled(string VersionString)
	{
		// For example, "10.0" gives SOFTWARE\Microsoft\VisualStudio\10.0\ under
		// HKEY_LOCAL_MACHINE. Visual Studio counts as installed when that key exists and has an
		// InstallDir value.
		string subkey=String.Format("SOFTWARE\\Microsoft\\VisualStudio\\{0}\\",VersionString);
		string valname="InstallDir";
		RegistryKey registry=null;
		try
		{
			registry=Registry.LocalMachine.OpenSubKey(subkey);
			if(registry==null)
			{
				return false;
			}
			else
			{
				object value=registry.GetValue(valname);
				if(value==null)
				{
					return false;
				}
				return true;
			}
		}
		catch
		{
			// Any registry access error counts as not installed; the finally block still closes an
			// opened key.
			return false;
		}
		finally
		{
			if(registry!=null)
			{
				registry.Close();
			}
		}
	}

	/// <summary>
	/// Returns the record stored under the case-insensitive key, or null when there is no rule or
	/// LoadConfig has not created the table.
	/// </summary>
	public static LicenseRecord FindRule(string sOldType)
	{
		if(dynamicRules==null)
		{
			return null;
		}
		if(dynamicRules.ContainsKey(sOldType))
		{
			return (LicenseRecord)dynamicRules[sOldType];
		}
		return null;
	}

	/// <summary>
	/// Uses the same key test as FindRule, without returning the record.
	/// </summary>
	public static bool HasRule(string sOldType)
	{
		if(dynamicRules==null)
		{
			return false;
		}
		if(dynamicRules.ContainsKey(sOldType))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns the matching record's SecondValue; the input comes back unchanged when no rule
	/// matches or the stored record is null.
	/// </summary>
	public static string TranslateName(string sOldType)
	{
		if(dynamicRules==null)
		{
			return sOldType;
		}
		if(dynamicRules.ContainsKey(sOldType))
		{
			LicenseRecord dynType = (LicenseRecord)dynamicRules[sOldType];
			if(dynType == null)
			{
				return sOldType;
			}

			return dynType.SecondValue;
		}
		return sOldType;
	}

	/// <summary>
	/// Returns null when no Using entry was ever loaded. Otherwise each entry becomes one line:
	/// entries "System.Data" and "A.B" give "using System.Data;\r\nusing A.B;\r\n".
	/// </summary>
	public static string BuildUsingDirectives()
	{
		if(usingList==null)
		{
			return null;
		}

		string sTemp = "";

		foreach(string use in usingList)
		{
			sTemp = sTemp + "using " + use + ";\r\n";
		}

		return sTemp;
	}

	/// <summary>
	/// The rule table must already exist from LoadConfig. Called before that, the assignment below
	/// throws and the error ends up in a message box.
	/// </summary>
	public static void LoadDynamicRules()
	{
		string configFileName = AppPaths.BaseDirectory + "DynRules.xml";
		try 
		{
			if (File.Exists(configFileName)) 
			{
				XmlDocument xDoc = new XmlDocument();
				xDoc.XmlResolver = null;
				xDoc.Load(configFileName);
				XmlNode root = xDoc.DocumentElement;
				if (root.HasChildNodes) 
				{
					XmlNodeList rList = root.SelectNodes("//Rules/rule");
					if(rList!= null && rList.Count > 0)
					{
						LicenseRecord drn = null;
						foreach(XmlNode child in rList)
						{
							// A rule with a t attribute builds a three-value record; otherwise
							// only d and c are used. A missing d or c attribute throws and stops
							// the remaining rules.
							if(child.Attributes["t"] != null)
							{
								drn = new LicenseRecord(((XmlNode)child.Attributes["d"]).Value, ((XmlNode)child.Attributes["c"]).Value, ((XmlNode)child.Attributes["t"]).Value);
							}
							else
							{
								drn = new LicenseRecord(((XmlNode)child.Attributes["d"]).Value, ((XmlNode)child.Attributes["c"]).Value);
							}

							// A rule with the same d key, from Config.xml or earlier in this file,
							// is replaced.
							dynamicRules[((XmlNode)child.Attributes["d"]).Value] = drn;
						}
					}
				}
			}
		}
		catch (Exception ex) 
		{
			MessageBox.Show(ex.Message);
		}
	}
}
