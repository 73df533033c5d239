using System.Collections.Generic;
using System.Security.Cryptography;
using System.IO;
using System.Text;
using UnityEngine;

public class ChecksumXML : MonoBehaviour
{
    [ReadOnly]
    public bool isGenerated = false;

    [ReadOnly]
    public bool isVerified = false;

    public static ChecksumXML Instance = null;

    [Header("Settings")]
    public string expectedChecksum = string.Empty;
    public bool enforceChecksum = true;

    [Header("Here it be:")]
    public string currentChecksum = string.Empty;

    public void Awake()
    {
        // A later instance keeps running but does not replace the first.
        if (Instance)
        {
            return;
        }
        Instance = this;
    }

    [ContextMenu("Generate checksum")]
    public string GenerateChecksum()
    {
        List<string> filenumberList = new List<string>();
        Dictionary<string, string> checkList = new Dictionary<string, string>();
        // Every .xml under the main folder, recursively, is part of the checksum.
        DirectoryInfo dirInfo = new DirectoryInfo(XMLParser.GetMainFolder()+"/");
        FileInfo[] info = dirInfo.GetFiles("*.xml", SearchOption.AllDirectories);
        foreach (FileInfo f in info)
        {
            filenumberList.Add(f.FullName);
            // Each file contributes its content hash plus its name hash, so renaming a file also
            // changes the result.
            checkList.Add(f.FullName, MD5(File.ReadAllText(f.FullName)) + MD5(f.Name));
        }

        string checksum = string.Empty;
        // Sorting by full path fixes the order, making the result independent of enumeration
        // order.
        filenumberList.Sort();
        foreach (string val in filenumberList)
        {
            checksum += checkList[val];
        }

        currentChecksum = MD5(checksum);
        isGenerated = true;
        return currentChecksum;
    }

    public bool VerifyChecksum()
    {
        // When not enforced, verification always passes without hashing.
        if (!enforceChecksum)
        {
            return true;
        }

        isVerified = expectedChecksum == GenerateChecksum();
        return isVerified;
    }

    /// <summary>
    /// We're only doing MD5 because we can reasonably expect any hacked version of the game
    /// to have better ways of going around it than to match the MD5 Hash. If they're clever enough
    /// to go around this, they're clever enough to generate the checksum themselves and swap it.
    /// </summary>
    private string MD5(string strToEncrypt)
    {
        UTF8Encoding ue = new UTF8Encoding();
        byte[] bytes = ue.GetBytes(strToEncrypt);
        
        // hash bytes
        MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
                        
        byte[] hashBytes = md5.ComputeHash(bytes);
                        
        // Convert the hash bytes to a string (base 16)
        string hashString = string.Empty;
        
        for (int i = 0; i < hashBytes.Length; i++)
        {
            // Two lowercase hex digits per byte, 32 characters for MD5.
            hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
        }
                        
        return hashString.PadLeft(32, '0');
    }
}
