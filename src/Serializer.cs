using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

/// <summary>
/// Saves and loads one object as JSON, optionally AES encrypted with the given key. Fields are
/// written the way Unity serializes them: public and [SerializeField] fields, no properties.
/// </summary>
public class Serializer<T>
{
    private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
    {
        ContractResolver = new FieldsContractResolver()
    };

    private readonly byte[] key;

    public Serializer(string key)
    {
        byte[] keyBytes = Encoding.UTF8.GetBytes(key);
        // AES-256 needs 32 bytes; other keys are hashed to that length.
        this.key = keyBytes.Length == 32 ? keyBytes : SHA256.HashData(keyBytes);
    }

    /// <summary>
    /// Returns default(T) when the file is missing or can't be read, decrypted or parsed.
    /// </summary>
    public T LoadSerialized(string path, bool encrypted)
    {
        try
        {
            if (!File.Exists(path))
            {
                return default(T);
            }
            return FromText(File.ReadAllText(path), encrypted);
        }
        catch (Exception e)
        {
            Debug.Log("Unable to load " + path + "\n" + e.Message);
            return default(T);
        }
    }

    public void SaveSerialized(string path, T obj, bool encrypted)
    {
        try
        {
            string text = JsonConvert.SerializeObject(obj, settings);
            File.WriteAllText(path, encrypted ? Encrypt(text) : text);
        }
        catch (Exception e)
        {
            Debug.LogError("Unable to save " + path + "\n" + e.Message);
        }
    }

    /// <summary>
    /// Reads a TextAsset under Resources; a missing or unreadable asset gives default(T).
    /// </summary>
    public T LoadSerializedResource(string resourcePath, bool encrypted)
    {
        try
        {
            TextAsset asset = Resources.Load<TextAsset>(resourcePath);
            if (asset == null)
            {
                return default(T);
            }
            return FromText(asset.text, encrypted);
        }
        catch (Exception e)
        {
            Debug.Log("Unable to load resource " + resourcePath + "\n" + e.Message);
            return default(T);
        }
    }

    /// <summary>
    /// A deep copy made by a round trip through JSON.
    /// </summary>
    public T Clone(T obj)
    {
        return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(obj, settings), settings);
    }

    private T FromText(string text, bool encrypted)
    {
        return JsonConvert.DeserializeObject<T>(encrypted ? Decrypt(text) : text, settings);
    }

    /// <summary>
    /// AES-256-CBC with a random IV written before the cipher text, all as Base64.
    /// </summary>
    private string Encrypt(string text)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = key;
            aes.GenerateIV();
            byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.IV);
            byte[] all = new byte[aes.IV.Length + cipher.Length];
            Buffer.BlockCopy(aes.IV, 0, all, 0, aes.IV.Length);
            Buffer.BlockCopy(cipher, 0, all, aes.IV.Length, cipher.Length);
            return Convert.ToBase64String(all);
        }
    }

    private string Decrypt(string text)
    {
        byte[] all = Convert.FromBase64String(text.Trim());
        using (Aes aes = Aes.Create())
        {
            aes.Key = key;
            byte[] iv = new byte[aes.BlockSize / 8];
            Buffer.BlockCopy(all, 0, iv, 0, iv.Length);
            byte[] plain = aes.DecryptCbc(new ReadOnlySpan<byte>(all, iv.Length, all.Length - iv.Length), iv);
            return Encoding.UTF8.GetString(plain);
        }
    }

    /// <summary>
    /// Unity's field rules for Newtonsoft.Json. Classes without a parameterless constructor are
    /// created without running one, as a binary formatter would.
    /// </summary>
    private class FieldsContractResolver : DefaultContractResolver
    {
        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            List<JsonProperty> properties = new List<JsonProperty>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsNotSerialized || field.IsInitOnly || (!field.IsPublic && !field.IsDefined(typeof(SerializeField), true)))
                    {
                        continue;
                    }
                    JsonProperty property = CreateProperty(field, memberSerialization);
                    // A derived class's field hides a base field of the same name.
                    if (properties.Exists(p => p.PropertyName == property.PropertyName))
                    {
                        continue;
                    }
                    property.Readable = true;
                    property.Writable = true;
                    properties.Add(property);
                }
            }
            return properties;
        }

        protected override JsonObjectContract CreateObjectContract(Type objectType)
        {
            JsonObjectContract contract = base.CreateObjectContract(objectType);
            if (contract.DefaultCreator == null && objectType.IsClass && !objectType.IsAbstract)
            {
                contract.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
                contract.DefaultCreatorNonPublic = false;
            }
            return contract;
        }
    }
}
