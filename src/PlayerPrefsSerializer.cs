/*
 * Keeps every player preference in one static SaveData of three lowercase-keyed dictionaries.
 * InitData loads it lazily from the single PlayerPrefs entry "savedata", and Save writes it back
 * as BinaryFormatter bytes, Base64, Rijndael-encrypted and Base64 again. Each setter or delete
 * marks the data Dirty, which raises OnSaveChange so a listener can schedule Save. The check1
 * entry ties a save to the device id and check2 ties it to the social user id, while Merge folds
 * in another SaveData by the per-key rules in prefs.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;
using System.Security.Cryptography;
using System.Text;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security;

public class PlayerPrefsSerializer
{
	private static SaveData data;
	static readonly string Rand = "mZ!2c";
	private static bool dirty;
    static readonly string PasswordHash = "o@3*v";
    static readonly string PasswordHash2 = ")2nMp";
	static readonly string SaltKey = "è!0z";
	static readonly string SaltKey2 = "Pà!@3";
	static readonly string VIKey = "E3@cO";
	static readonly string VIKey2 = "uD4nk!";
    static string iCloudMerge = String.Empty;

    public static event Action<bool> OnSaveChange = a => { };
	
	/// <summary>
	/// OnSaveChange is raised before dirty is stored, and on every assignment even when the value
	/// is unchanged, so handlers should use the argument rather than read Dirty.
	/// </summary>
	public static bool Dirty{ get { return dirty; } private set { OnSaveChange(value); dirty = value; } }
	public static void UpdateCloud()
	{
		// Only an authenticated user stamps check2, and Merge later refuses data whose check2
		// names another user.
		if (Social.localUser.authenticated)
			SetString ("check2", Social.localUser.id);
	}
	public static void UpdatePlayer()
	{
		// This runs again on every Save, so a check1 copied in by Merge is overwritten with this
		// device's id.
		if (data != null)
			data.dataString["check1"] = SystemInfo.deviceUniqueIdentifier;
	}
	
	[Serializable]
	public class MergePrefsArray
	{
		public string key;
		public SaveDataMergePreference.Order order;		
		public MergePrefsArray(){}
	}
	public class SaveDataMergePreference
	{
		public enum Order
		{
			Min,
			Max,
			TakeOther,
            RejectOther,
			Undefined
		}
		
		public Dictionary<string, Order> preference;
		public SaveDataMergePreference()
		{
			preference = new Dictionary<string, Order>();
		}
		public SaveDataMergePreference(MergePrefsArray[] array)
		{
			preference = new Dictionary<string, Order>();
			foreach (var p in array)
			{
				// Keys are lowercased to match the stored keys, and two entries that differ only
				// in case make Add throw.
				preference.Add(p.key.ToLower(), p.order);
			}
		}
		public Order GetPreference(string key)
		{
			key = key.ToLower();
		    if (preference == null)
                preference = new Dictionary<string, Order>();

			if (preference.ContainsKey(key))
                return preference[key];
		    // A key without an explicit rule defaults to Max here, so "Level_3" becomes "level_3"
		    // and keeps the higher value. Any other key is Undefined, which Merge handles like
		    // TakeOther.
		    if (key.StartsWith("level_") || key.StartsWith("story_level_"))
                return Order.Max;
            return Order.Undefined;
		}
	}
	
	public static SaveDataMergePreference prefs = new SaveDataMergePreference();

	public static void SerializeSave(string prefKey, object serializableObject)
	{
		MemoryStream memoryStream = new MemoryStream();
		bf.Serialize(memoryStream, serializableObject);
		string derializedData = Convert.ToBase64String(memoryStream.ToArray());
		PlayerPrefs.SetString(prefKey, Encrypt(derializedData));
	}
	public static BinaryFormatter bf = new BinaryFormatter();
	public static T Load<T>(string serializedString, bool decrypt = true)
	{
		try
		{
			// Tries the encrypted format first. On any failure it reads the string as plain
			// Base64, and if that fails too the caller gets default(T), which is null for
			// SaveData.
			MemoryStream data = new MemoryStream(Convert.FromBase64String(decrypt ? Decrypt(serializedString) : serializedString));
			return (T)bf.Deserialize(data);
		}
		catch
		{
			// A failed Decrypt returns an empty string, so deserializing that empty stream throws
			// and control also reaches this point.
			try
			{
				MemoryStream data = new MemoryStream(Convert.FromBase64String(serializedString));
				return (T)bf.Deserialize(data);
			}
			catch
			{
				return default(T);
			}
		}
	}
	private static string Encrypt(string s)
	{
		byte[] dataArray = Encoding.UTF8.GetBytes(s);
		// Encrypt and Decrypt must derive the same 32-byte PBKDF2 key from these constants,
		// otherwise earlier saves fail to load and InitData starts fresh.
		byte[] key = new Rfc2898DeriveBytes(PasswordHash + Rand + PasswordHash2, Encoding.ASCII.GetBytes(SaltKey + Rand + SaltKey2)).GetBytes(32);
		// Zero padding fills the last block with zero bytes. Decrypt uses no padding and trims
		// trailing NULs instead, which works because Base64 text never contains one.
		RijndaelManaged crypter = new RijndaelManaged() { Mode = CipherMode.CBC, Padding = PaddingMode.Zeros };
		
		// The IV string has to encode to exactly 16 ASCII bytes, the 128-bit block size, or
		// CreateEncryptor throws.
		var encryptor = crypter.CreateEncryptor(key, Encoding.ASCII.GetBytes(VIKey + Rand + VIKey2));
		using (MemoryStream ms = new MemoryStream())
		{
			using (var cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
			{
				cs.Write(dataArray, 0, dataArray.Length);
				cs.FlushFinalBlock();
				byte[] returnArray = ms.ToArray();				
				cs.Close();
				return Convert.ToBase64String(returnArray); 
			}
		}
	}
	private static string Decrypt(string s)
	{
		try
		{
			byte[] dataArray = Convert.FromBase64String(s);
			byte[] key = new Rfc2898DeriveBytes(PasswordHash + Rand + PasswordHash2, Encoding.ASCII.GetBytes(SaltKey + Rand + SaltKey2)).GetBytes(32);
			RijndaelManaged crypter = new RijndaelManaged() { Mode = CipherMode.CBC, Padding = PaddingMode.None };
			
			var decryptor = crypter.CreateDecryptor(key, Encoding.ASCII.GetBytes(VIKey + Rand + VIKey2));
			MemoryStream ms = new MemoryStream(dataArray);
			var csDecrypt = new CryptoStream(ms, decryptor, CryptoStreamMode.Read);
			
			// With no padding the plaintext is as long as the ciphertext, so this buffer always
			// fits it.
			byte[] plainTextBytes = new byte[dataArray.Length];
			
			int iPF = csDecrypt.Read(plainTextBytes, 0, plainTextBytes.Length);
			ms.Close();
			csDecrypt.Close();
			return Encoding.UTF8.GetString(plainTextBytes, 0, iPF).TrimEnd("\0".ToCharArray());
		}
		catch
		{
			return String.Empty;
		}
	}
	
	public static void InitData()
	{
		if (!PlayerPrefs.HasKey("savedata"))
			data = new SaveData();
		else
		{
			var d = Load<SaveData>(PlayerPrefs.GetString("savedata"));
			// A save that cannot be loaded, or that carries another device's check1, is replaced
			// by an empty SaveData rather than used.
			if (d == null || (d.dataString.ContainsKey("check1") && d.dataString["check1"] != SystemInfo.deviceUniqueIdentifier))
				data = new SaveData();
			else
				data = d;
		}
		UpdatePlayer();
		Dirty = false;
	}
	
	[Serializable]
	public class SaveData
	{
		public Dictionary<string, int> dataInt;
		public Dictionary<string, float> dataFloat;
		public Dictionary<string, string> dataString;
		
		public SaveData()
		{
            dataInt = new Dictionary<string, int>();
            dataFloat = new Dictionary<string, float>();
            dataString = new Dictionary<string, string>();
		}
	}
	
	
	public static void DeleteAll()
	{
		// Clears every PlayerPrefs key, not only "savedata", and then the in-memory dictionaries.
		// The next Save writes a SaveData holding only check1.
		PlayerPrefs.DeleteAll();
		if (data == null)
			InitData();
		data.dataFloat.Clear();
		data.dataInt.Clear();
		data.dataString.Clear();
		Dirty = true;
	}
	
	public static void DeleteKey(string key)
	{
		key = key.ToLower();
		if (data == null)
			InitData();
		// One key can exist separately in each of the three dictionaries, so it is removed from
		// all of them.
		data.dataFloat.Remove(key);
		data.dataInt.Remove(key);
		data.dataString.Remove(key);
		Dirty = true;
	}
	
	public static float GetFloat(string key, float defaultValue = 0f)
	{
		// Keys are lowercased on every access, so "Coins" and "coins" name the same value.
		key = key.ToLower();
		if (data == null)
			InitData();
		if (data.dataFloat.ContainsKey(key))
			return data.dataFloat[key];
		return defaultValue;
	}
	
	public static int GetInt(string key, int defaultValue = 0)
	{
		key = key.ToLower();
		if (data == null)
			InitData();
		if (data.dataInt.ContainsKey(key))
			return data.dataInt[key];
		return defaultValue;
	}
	
	public static string GetString(string key, string defaultValue = "")
	{
		key = key.ToLower();
		if (data == null)
			InitData();
		if (data.dataString.ContainsKey(key))
			return data.dataString[key];
		return defaultValue;
	}
	
	public static bool HasKey(string key)
	{
		key = key.ToLower();
		if (data == null)
			InitData();
		return data.dataInt.ContainsKey(key) || data.dataFloat.ContainsKey(key) || data.dataString.ContainsKey(key);
	}
	
	public static void Save()
	{
		if (data == null)
			InitData();
		UpdatePlayer();
		SerializeSave("savedata", data);
		PlayerPrefs.Save();
		Dirty = false;
	}
	
	public static void SetFloat(string key, float value)
	{
		key = key.ToLower();
		if (data == null)
			InitData();
		data.dataFloat[key] = value;
		Dirty = true;
	}
	
	public static void SetInt(string key, int value)
	{
		key = key.ToLower();
		if (data == null)
			InitData();
		// Writing an unchanged value returns early, so it neither marks Dirty nor restarts a
		// pending save; SetFloat and SetString lack this check.
		if (data.dataInt.ContainsKey(key) && data.dataInt[key] == value) { return; }
		data.dataInt[key] = value;
		Dirty = true;
	}
	
	public static void SetString(string key, string value)
	{
		key = key.ToLower();
		if (data == null)
			InitData();
		data.dataString[key] = value;
		Dirty = true;
	}
	
	public static void Merge(SaveData other)
	{
		// Requires data to be loaded already, because unlike the setters this method does not call
		// InitData.
		if (other == null)
			return;
		// Data stamped with a different social user id is ignored entirely, while data with no
		// check2 stamp is accepted.
		if (other.dataString.ContainsKey("check2") && other.dataString["check2"] != Social.localUser.id)
			return;
		// Keys of other are used as stored, so they match only if they were written in lowercase,
		// as the setters do.
		foreach (var pair in other.dataFloat)
		{
			if (data.dataFloat.ContainsKey(pair.Key))
			{
				// For a key present on both sides, only Min and Max combine the values: Max of
				// local 2 and other 3 keeps 3. Every other order takes the other value.
				switch (prefs.GetPreference(pair.Key))
				{
					case SaveDataMergePreference.Order.Min:
						data.dataFloat[pair.Key] = Mathf.Min(data.dataFloat[pair.Key], other.dataFloat[pair.Key]);
						break;
				    case SaveDataMergePreference.Order.Max:
						data.dataFloat[pair.Key] = Mathf.Max(data.dataFloat[pair.Key], other.dataFloat[pair.Key]);
						break;
					default:
						data.dataFloat[pair.Key] = pair.Value;
						break;
				}
			}
			else if (prefs.GetPreference(pair.Key)!=SaveDataMergePreference.Order.RejectOther)
				data.dataFloat[pair.Key] = pair.Value;
		}
		
		foreach (var pair in other.dataInt)
		{
			if (data.dataInt.ContainsKey(pair.Key))
			{
				switch (prefs.GetPreference(pair.Key))
				{
					case SaveDataMergePreference.Order.Min:
						data.dataInt[pair.Key] = Mathf.Min(data.dataInt[pair.Key], other.dataInt[pair.Key]);
						break;
				    case SaveDataMergePreference.Order.Max:
						data.dataInt[pair.Key] = Mathf.Max(data.dataInt[pair.Key], other.dataInt[pair.Key]);
						break;
					default:
						data.dataInt[pair.Key] = pair.Value;
						break;
				}
			}
			else if (prefs.GetPreference(pair.Key)!=SaveDataMergePreference.Order.RejectOther)
				data.dataInt[pair.Key] = pair.Value;
		}
		
		// Strings have no Min or Max. RejectOther keeps the local value, and every other order
		// takes the other one.
		foreach (var pair in other.dataString)
		{
			if (data.dataString.ContainsKey(pair.Key))
			{
				switch (prefs.GetPreference(pair.Key))
				{					
                    case SaveDataMergePreference.Order.RejectOther:
                        break;
					default:
						data.dataString[pair.Key] = pair.Value;
						break;
				}
			}
			else if (prefs.GetPreference(pair.Key)!=SaveDataMergePreference.Order.RejectOther)
				data.dataString[pair.Key] = pair.Value;
		}
		
		Dirty = true;
	}
    public static void PrepareICloudMerge(String data)
    {
        iCloudMerge = data;
    }
    public static void MergeICloud()
    {
        // A string of ten characters or fewer is ignored and stays pending. A longer one is merged
        // once and then cleared to null.
        if (iCloudMerge != null && iCloudMerge.Length>10)
        {
            try
            {
                Merge(Load<SaveData>(iCloudMerge));
            }
            catch(Exception e)
            {
                // Load never throws, so this mainly catches failures inside Merge, such as data
                // not yet loaded.
                Debug.LogWarning("Error icloud merge "+e.Message);
            }
            iCloudMerge = null;
        }
    }
}
