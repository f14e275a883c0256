/*
 * Reads and writes whole files under persistentDataPath, logging failures instead of throwing.
 * Save catches only IOException, and Load returns null when the file is missing or cannot be read.
 */
using UnityEngine;
using System;
using System.IO;

public class LocalStorage {

	public static void Save(string fileName, byte[] data)
	{
		string fullPath = Application.persistentDataPath + "/" + fileName;
		try 
		{
			File.WriteAllBytes(fullPath, data);
			Logger.Log (fileName + " saved.");
		} 
		catch(IOException exp) 
		{
			Logger.Log (fileName + " write failed: " + exp);
		}
	}
	
	public static byte[] Load(string fileName)
	{
		string fullPath = Application.persistentDataPath + "/" + fileName;
		// Stays null unless the read succeeds, so callers receive null for a missing or failed
		// file.
		byte[] data = null;
		if (File.Exists(fullPath)) {
			try 
			{
				data = File.ReadAllBytes(fullPath);
				Logger.Log (fileName + " loaded");
			} 
			catch(IOException exp) 
			{
				Logger.Log("File read failed + (" + fileName + "): " + exp);
			}
            catch (Exception exp)
            {
                Logger.Log("File read failed (" + fileName + "): " + exp);
            }
		}		
		return data;
	}

    public static bool Exists(string fileName)
    {
        string fullPath = Application.persistentDataPath + "/" + fileName;
        return File.Exists(fullPath);
    }
}
