/*
 * Parses a buffer produced by BinaryBufferWriter into a table from field name to byte offset, then
 * reads typed values at those offsets on request. The buffer starts with a four-byte signature and
 * a four-byte field count. These are followed by that many entries, each a null-terminated UTF-8
 * name and a four-byte absolute value offset. Numbers are read with BitConverter in the machine's
 * byte order, matching the writer. Getters return the caller's default for any name not in the
 * table, which covers every name when the signature does not match.
 */
using System;
using System.Collections.Generic;
using System.Text;

public class BinaryBufferReader {
    private byte[] buffer;
    /// <summary>
    /// Must equal the writer's SIGNATURE; it is compared against the first four bytes.
    /// </summary>
    private static int SIGNATURE = 0x52425449;
    private Dictionary<string, int> fieldOffsets = new Dictionary<string, int>();

    /// <summary>
    /// Deserialize is virtual and called here, so a subclass override runs before the subclass
    /// constructor body and can transform the bytes before parsing.
    /// </summary>
    public BinaryBufferReader(byte[] inputBuffer) {
        Deserialize(inputBuffer);
    }

    public string[] GetFieldNames() {
        string[] fieldNames = new string[fieldOffsets.Keys.Count];
        fieldOffsets.Keys.CopyTo(fieldNames, 0);

        return fieldNames;
    }

    public bool HasField(string name) {
        return fieldOffsets.ContainsKey(name);
    }

    public int GetInt(string name, int defaultValue) {
        int value = defaultValue;

        if(fieldOffsets.ContainsKey(name)) {
            // The buffer stores no value types, so the caller must ask with the type the writer
            // used; otherwise the bytes at that offset are read as the wrong type.
            value = BitConverter.ToInt32(buffer, fieldOffsets[name]);
        }

        return value;
    }

    public float GetFloat(string name, float defaultValue) {
        float value = defaultValue;

        if(fieldOffsets.ContainsKey(name)) {
            value = BitConverter.ToSingle(buffer, fieldOffsets[name]);
        }

        return value;
    }

    public long GetLong(string name, long defaultValue) {
        long value = defaultValue;

        if(fieldOffsets.ContainsKey(name)) {
            value = BitConverter.ToInt64(buffer, fieldOffsets[name]);
        }

        return value;
    }

    public bool GetBool(string name, bool defaultValue) {
        bool value = defaultValue;

        if(fieldOffsets.ContainsKey(name)) {
            // Any nonzero byte reads as true.
            value = BitConverter.ToBoolean(buffer, fieldOffsets[name]);
        }

        return value;
    }

    public string GetString(string name, string defaultValue) {
        string value = defaultValue;

        if(fieldOffsets.ContainsKey(name)) {
            int bytesRead;
            // String values use the same null-terminated layout as the names.
            value = ReadStringFromBuffer(buffer, fieldOffsets[name], out bytesRead);
        }

        return value;
    }

    public double GetDouble(string name, double defaultValue) {
        double value = defaultValue;

        if(fieldOffsets.ContainsKey(name)) {
            value = BitConverter.ToDouble(buffer, fieldOffsets[name]);
        }

        return value;
    }

    protected virtual void Deserialize(byte[] inputBuffer) {
        buffer = inputBuffer;

        if(inputBuffer != null && inputBuffer.Length > 4) {
            int sig = BitConverter.ToInt32(buffer, 0);

            // On a mismatch the table stays empty, so all getters fall back to their defaults.
            if(sig == SIGNATURE) {
                int offset = 4;
                int fieldCount = BitConverter.ToInt32(buffer, offset);
                offset += 4;

                for(int i = 0; i < fieldCount; i++) {
                    int bytesRead;
                    string key = ReadStringFromBuffer(buffer, offset, out bytesRead);

                    // A name without a terminating zero byte ends parsing, and entries read before
                    // it are kept. Logger.Error throws in debug builds while playing, so there the
                    // constructor fails instead.
                    if(key == null) {
                        Logger.Error("Decoding binary buffer failed!");
                        break;
                    }

                    offset += bytesRead;

                    int valueOffset = BitConverter.ToInt32(buffer, offset);
                    offset += 4;

                    // A repeated name keeps the offset of its last entry.
                    fieldOffsets[key] = valueOffset;
                }
            }
            else {
                Logger.Log("Decoding binary buffer failed!");
            }
        }
    }

    /// <summary>
    /// Scans from offset to the first zero byte: for the bytes 'a', 'b', 0 it returns "ab" with
    /// bytesRead 3, counting the terminator. With no zero byte before the end it returns null and
    /// bytesRead 0.
    /// </summary>
    private static string ReadStringFromBuffer(byte[] buffer, int offset, out int bytesRead) {
        string output = null;
        bytesRead = 0;

        for(int i = offset; i < buffer.Length; i++) {
            if(buffer[i] == 0) {
                bytesRead = i - offset;
                output = Encoding.UTF8.GetString(buffer, offset, bytesRead);
                bytesRead = bytesRead + 1; // including the null byte
                break;
            }
        }

        return output;
    }
}
