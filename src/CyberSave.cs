/*
 * Holds the high score and the instructions-shown flag in memory, loads them once from a local
 * file in Awake, and writes the whole record back on every setter call. Fields are written by name
 * through an encrypted buffer, and reads pass the current value as the default, so a missing field
 * keeps its initial value.
 */
using UnityEngine;
using System;

public class CyberSave : Singleton<CyberSave> {

    [Serializable]
    public class LocalSaveData {
        public int highScore = 0;
        public bool instructionsShown = false;

        public LocalSaveData() {
         
        }
        public byte[] Serialize()
        {
            BinaryBufferWriter writer = new EncryptedBinaryBufferWriter();
            writer.AddField("highScore", highScore);
            writer.AddField("instructionsShown", instructionsShown);
           
            return writer.Serialize();
        }

        public void Deserialize(byte[] buffer)
        {
            BinaryBufferReader reader = new EncryptedBinaryBufferReader(buffer);
            highScore = reader.GetInt("highScore", highScore);
            instructionsShown = reader.GetBool("instructionsShown", instructionsShown);
        }
    }

    static readonly string LOCAL_DATA_FILE_NAME = "localData.bin";
    /// <summary>
    /// Whether the save file existed before loading; CyberManager uses it to decide whether to
    /// restore purchases.
    /// </summary>
    private bool saveDataAvailableAtBoot = false;
    public bool SaveDataAvailableAtBoot
    {
        get { return saveDataAvailableAtBoot; }
    }

	private LocalSaveData localSettings = new LocalSaveData();

    void Awake()
    {
        if (LocalStorage.Exists(LOCAL_DATA_FILE_NAME))
        {
            saveDataAvailableAtBoot = true;
        }
        Load();
    }

    void Load()
    {
        localSettings.Deserialize(LocalStorage.Load(LOCAL_DATA_FILE_NAME));
    }

    public int GetHighScore()
    {
        return localSettings.highScore;
    }

    public void SetHighScore(int score)
    {
        localSettings.highScore = score;
        SaveLocalData();
    }

    public bool GetInstructionsShown()
    {
        return localSettings.instructionsShown;
    }

    public void SetInstructionsShown(bool shown)
    {
        localSettings.instructionsShown = shown;
        SaveLocalData();
    }

    public void SaveLocalData()
    {
        LocalStorage.Save(LOCAL_DATA_FILE_NAME, localSettings.Serialize());
    }
}
