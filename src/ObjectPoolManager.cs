/*
 * Loads and caches assets by path, first from Unity's Resources and then from asset bundle files
 * under the persistent data path, which may be stored encrypted. GetResource is the entry point:
 * it checks the static cache, calls ResourceLoad on a miss and stores the result. Encrypted
 * bundles are decrypted through DecryptFile with the shared cryptoProvider, so
 * InitializeCryptoProvider has to run before one is loaded. EncryptFile writes the matching
 * encrypted form, and DecryptMemory applies the same decryption to a TextAsset's bytes.
 */
using System.IO;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using System.Text;

public class ObjectPoolManager : MonoBehaviour
{
    /// <summary>
    /// Keyed by the joined "path/fileName" string. The cache is shared by every caller until
    /// Release clears it.
    /// </summary>
    private static Dictionary<string, Object> resourcePoolDatabase = new Dictionary<string, Object>();

    public static void Release()
    {
        resourcePoolDatabase.Clear();
    }

    private static readonly string SECRET_KEY = "CHANGEME";
    public static DESCryptoServiceProvider cryptoProvider = null;

    public static Object GetResource(string path, string fileName, FileType fileType = FileType.prefab)
    {
        Object outputComponent = null;
        string filePath = path + "/" + fileName;
        resourcePoolDatabase.TryGetValue(filePath, out outputComponent);

        // A cached null counts as a miss, so a failed load is retried on every call and its null
        // result is stored again.
        if (null == outputComponent)
        {
            outputComponent = ResourceLoad(filePath, fileType);
            resourcePoolDatabase[filePath] = outputComponent;
        }

        return outputComponent;
    }

    /// <summary>
    /// Tries Resources.Load on the plain path first; only when that finds nothing does it look for
    /// a bundle file on disk.
    /// </summary>
    private static Object ResourceLoad(string filePath,  FileType fileTypeforLoadEditor = FileType.prefab )
    {
	    Object returnObject = Resources.Load(filePath);

        if(null != returnObject)
        {
            return returnObject;
        }

    	string full_path = ResourcePath.PatchFileFullPathFromDisk + "/";

	    AssetBundle cAssetBundle = null;

        byte[] bytes = null;
        // Common.IsEncryptDir decides from the full path whether the file is read through
        // decryption. Otherwise the raw bytes are read, provided the file exists.
        if (Common.IsEncryptDir(full_path + filePath))
        {
            bytes = DecryptFile(full_path + filePath, cryptoProvider);
        }
        else if (File.Exists(full_path + filePath))
        {
            FileStream file = File.Open(full_path + filePath, FileMode.Open);
		    BinaryReader reader = new BinaryReader(file);
		    bytes = reader.ReadBytes((int)file.Length);

		    reader.Close();
		    file.Close();
        }

        // A missing file and a failed decryption both end here with null.
        if (null == bytes)
        {
            Debug.LogError("Load fail assetbundle-file. : " + filePath);
            return null;
		}
		
		cAssetBundle	= AssetBundle.LoadFromMemory(bytes);

		if( null != cAssetBundle )
		{
			// Unload(false) frees the bundle's own data but keeps objects already loaded from it,
			// so mainAsset stays usable after this call.
			returnObject = cAssetBundle.mainAsset;

            cAssetBundle.Unload(false);

			Debug.Log("AssetBundle " + full_path + filePath);
		}
		else
		{
			Debug.LogError("Not found resource. : " + filePath);
		}
		
		return returnObject;
	}

    public static void InitializeCryptoProvider()
    {
        if (null != cryptoProvider) return;

        cryptoProvider = new DESCryptoServiceProvider();

        // Key and IV are both the ASCII bytes of the same constant. The provider is created once
        // and reused by every later call.
        cryptoProvider.Key = Encoding.ASCII.GetBytes(SECRET_KEY);
        cryptoProvider.IV = Encoding.ASCII.GetBytes(SECRET_KEY);
    }

    public static void EncryptFile(string targetFilePath, string cryptoFilePath, SymmetricAlgorithm key)
    {
         if (File.Exists(targetFilePath) == false)
         {
             Debug.LogError("Not found file." + targetFilePath);
             return;
         }

         FileStream filesrc = File.Open(targetFilePath, FileMode.Open);
         BinaryReader binReader = new BinaryReader(filesrc);

         FileStream filedest = File.Open(cryptoFilePath, FileMode.Create, FileAccess.Write);
         CryptoStream cs = new CryptoStream(filedest, key.CreateEncryptor(), CryptoStreamMode.Write);

         BinaryWriter binWriter = new BinaryWriter(cs);
         binWriter.Write(binReader.ReadBytes((int)filesrc.Length));
         // Closing the writer also closes the CryptoStream beneath it, which writes the final
         // padded block before the file is closed.
         binWriter.Close();

         cs.Close();
         filedest.Close();
         binReader.Close();
         filesrc.Close();

    }

    /// <summary>
    /// Returns a bundle's bytes from a file that may or may not be encrypted. A file that starts
    /// with the five bytes "Unity" is returned as read, and anything else is decrypted with key.
    /// Returns null when the file is missing or when decryption throws.
    /// </summary>
    public static byte[] DecryptFile(string cryptoFilePath, SymmetricAlgorithm key)
    {
        if (File.Exists(cryptoFilePath) == false)
        {
            Debug.LogError("Not found file." + cryptoFilePath);
            return null;
        }

        byte[] byteResult = null;

        using (FileStream filesrc = File.Open(cryptoFilePath, FileMode.Open, FileAccess.Read))
        {
            using (BinaryReader binReader = new BinaryReader(filesrc))
            {
                try
                {
                    byte[] headerbytes = new byte[16];
                    headerbytes = binReader.ReadBytes(5);
                    string str = Encoding.UTF8.GetString(headerbytes);
                    // A file shorter than five bytes makes Substring throw. The error is logged,
                    // and the file is then treated as encrypted.
                    if ("Unity".IndexOf(str.Substring(0, 5)) != -1)
                    {
                        binReader.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);
                        byte[] bytesNoEcryptFile = binReader.ReadBytes((int)filesrc.Length);
                        binReader.Close();
                        filesrc.Close();
                        return bytesNoEcryptFile;
                    }
                }
                catch (System.Exception e)
                {
                    UnityEngine.Debug.LogError("Error LoadFile] " + e.ToString());
                }
                finally
                {
                    binReader.Close();
                    filesrc.Close();
                }
            }
        }

        // The file is reopened so that decryption starts from byte 0 and is not affected by the
        // header probe above.
        using (FileStream filesrc = File.Open(cryptoFilePath, FileMode.Open, FileAccess.Read))
        {
            using (CryptoStream cs = new CryptoStream(filesrc, key.CreateDecryptor(), CryptoStreamMode.Read))
            {
                using (BinaryReader binReader = new BinaryReader(cs))
                {
                    try
                    {
                        // The encrypted length is an upper bound. ReadBytes stops at the end of
                        // the decrypted stream, so the array holds only the plaintext without its
                        // padding.
                        byteResult = binReader.ReadBytes((int)filesrc.Length);

                        return byteResult;
                    }
                    catch (System.Exception e)
                    {
                        UnityEngine.Debug.LogError("Error DecryptFile] " + e.ToString());
                    }
                    finally
                    {
                        binReader.Close();
                        cs.Close();
                        filesrc.Close();
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Uses the same two-step logic as DecryptFile, applied to a TextAsset's bytes held in memory.
    /// Data that begins with "Unity" is returned as it is, and anything else is decrypted with key.
    /// </summary>
    public static byte[] DecryptMemory(TextAsset targetObject, SymmetricAlgorithm key)
    {
        byte[] byteResult = null;

        using (MemoryStream memStreamEncrypt = new MemoryStream(targetObject.bytes))
        {
            using (BinaryReader binReader = new BinaryReader(memStreamEncrypt))
            {
                try
                {
                    byte[] headerbytes = new byte[16];
                    headerbytes = binReader.ReadBytes(5);
                    string str = Encoding.UTF8.GetString(headerbytes);
                    if ("Unity".IndexOf(str.Substring(0, 5)) != -1)
                    {
                        binReader.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);
                        byte[] bytesNoEcryptFile = binReader.ReadBytes((int)memStreamEncrypt.Length);
                        binReader.Close();
                        memStreamEncrypt.Close();
                        return bytesNoEcryptFile;
                    }
                }
                catch (System.Exception e)
                {
                    UnityEngine.Debug.LogError("Error LoadFile] " + e.ToString());
                }
                finally
                {
                    binReader.Close();
                    memStreamEncrypt.Close();
                }
            }
        }

        using (MemoryStream memStreamEncrypt = new MemoryStream(targetObject.bytes))
        {

            using (CryptoStream cs = new CryptoStream(memStreamEncrypt, key.CreateDecryptor(), CryptoStreamMode.Read))
            {
                using (BinaryReader binReader = new BinaryReader(cs))
                {
                    try
                    {
                        byteResult = binReader.ReadBytes((int)memStreamEncrypt.Length);
                        return byteResult;
                    }
                    catch (System.Exception e)
                    {
                        UnityEngine.Debug.LogError("Error DecryptFile] " + e.ToString());
                    }
                    finally
                    {
                        binReader.Close();
                        cs.Close();
                        memStreamEncrypt.Close();
                    }
                }
            }
        }
        return null;
    }

}
