/*
 * Keeps a string-to-string table cached in memory and stores it as one PlayerPrefs string of keys
 * and values separated by '|', next to a hash that rejects edited data. Each accessor calls Load,
 * which reads and checks the stored text only once; Set writes the whole table back through Save.
 * GetData and SetData export and import the stored text and hash joined by '#'.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;

public class EncryptedPrefs {

	private const string key		= "_ep";
	private const string hash		= "_sp";
	private const string pass		= "YOUR_PREFS_SALT";
	private const char	 mainSep 	= '|';
	private const char	 xtSep 		= '#';
	
	static Dictionary<string,string> content = new Dictionary<string,string>();
	static bool loaded = false;
	
	public static void Set(string key, int value) {
		Set(key, value.ToString());
	}
	
	public static void Set(string key, string value) {
		Load();
		if (!content.ContainsKey(key)) {
			content.Add(key, value);
		} else {
			content[key] = value;
		}
		Save();
	}
	
	public static string Get(string key) {
		Load();
		// Throws if the key is absent, as do the typed getters that take no default.
		return content[key];
	}
	
	public static float GetFloat(string key) {
		Load();
		return float.Parse(content[key]);
	}
	
	public static bool GetBool(string key) {
		Load();
		return bool.Parse(content[key]);
	}
	
	public static int GetInt(string key) {
		Load();
		return int.Parse(content[key]);
	}
	
	public static uint GetUInt(string key) {
		Load();
		return uint.Parse(content[key]);
	}
	
	public static string Get(string key, string def) {
		Load();
		if (!content.ContainsKey(key)) {
			// The default is cached in memory but not written to PlayerPrefs until the next Save.
			content[key] = def;
		}
		return content[key];
	}
	
	public static float GetFloat(string key, float def) {
		Load();
		if (!content.ContainsKey(key)) {
			content[key] = def.ToString();
		}
		return float.Parse(content[key]);
	}
	
	public static bool GetBool(string key, bool def) {
		Load();
		if (!content.ContainsKey(key)) {
			content[key] = def.ToString();
		}
		return bool.Parse(content[key]);
	}
	
	public static int GetInt(string key, int def) {
		Load();
		if (!content.ContainsKey(key)) {
			content[key] = def.ToString();
		}
		return int.Parse(content[key]);
	}
	
	public static uint GetUInt(string key, uint def) {
		Load();
		if (!content.ContainsKey(key)) {
			content[key] = def.ToString();
		}
		return uint.Parse(content[key]);
	}
	
	public static void DebugContent(string pre) {
		StringBuilder sb = new StringBuilder(pre);
		foreach (KeyValuePair<string, string> kvp in content) {
			sb.Append(kvp.Key);
			sb.Append(":");
			sb.Append(kvp.Value);
			sb.Append("\n");
		}
		UnityEngine.Debug.Log(sb.ToString());
	}
	
	private static void Load() {
		if (!loaded) {
			content.Clear();
			if (PlayerPrefs.HasKey(key) && PlayerPrefs.HasKey(hash)) {
				string cleartext = PlayerPrefs.GetString(key);
				string storedHash = PlayerPrefs.GetString(hash);
				
				// A missing or mismatched hash leaves the table empty, and it is still marked as
				// loaded.
				if (Support.GetHash(cleartext+Support.GetHash(pass)) == storedHash) {
					string[] keyvalues = cleartext.Split(mainSep);
					// Save ends with a trailing '|', so "a|1|b|2|" splits into five parts and the
					// loop pairs indices 0-1 and 2-3, skipping the empty last part; a '|' inside a
					// key or value shifts this pairing.
					for (int i = 0;i<keyvalues.Length-1;i+=2) {
						content.Add(keyvalues[i], keyvalues[i+1]);
					}
				}
			}
			loaded = true;
		}
	}
	
	private static void Save() {
		StringBuilder sb = new StringBuilder();
		foreach (KeyValuePair<string,string> kvp in content) {
			sb.Append(kvp.Key);
			sb.Append(mainSep);
			sb.Append(kvp.Value);
			sb.Append(mainSep);
		}
		PlayerPrefs.SetString(key, sb.ToString());
		// The hash covers the joined text plus the hash of pass, matching the check in Load.
		sb.Append(Support.GetHash(pass));
		PlayerPrefs.SetString(hash, Support.GetHash(sb.ToString()));
	}
	
	public static string GetData() {
		Load();
		// Saving first makes the stored string include any defaults cached by the Get overloads.
		Save();
		StringBuilder sb = new StringBuilder();
		sb.Append(PlayerPrefs.GetString(key));
		sb.Append(xtSep);
		sb.Append(PlayerPrefs.GetString(hash));
		return sb.ToString();
	}
	
	
	public static void SetData(string data) {
		string[] datas 	= data.Split(xtSep);
		if (datas.Length != 2) {
			UnityEngine.Debug.Log("incorrect data format saving to encprf");
			return;
		}
		
		PlayerPrefs.SetString(key, datas[0]);
		PlayerPrefs.SetString(hash, datas[1]);
		// Forcing a reload checks the imported hash; a mismatched pair yields an empty table.
		loaded = false; Load();
	}
}
