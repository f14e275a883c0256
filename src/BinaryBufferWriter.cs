/*
 * Collects named values in one dictionary per type and packs them into the layout
 * BinaryBufferReader parses. Serialize works in two passes. First it walks every dictionary,
 * summing the header size and writing each value into a side stream while noting its offset within
 * that stream. Then it builds the final array: signature, field count, one name/offset entry per
 * field with offsets made absolute by adding the header size, a zero sentinel, and the value bytes
 * copied in one block at the end. Values carry no type tag, so a reader must fetch each name with
 * the type it was added as.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

public class BinaryBufferWriter {
    private Dictionary<string, int> intFields = new Dictionary<string, int>();
    private Dictionary<string, float> floatFields = new Dictionary<string, float>();
    private Dictionary<string, long> longFields = new Dictionary<string, long>();
    private Dictionary<string, bool> boolFields = new Dictionary<string, bool>();
    private Dictionary<string, string> stringFields = new Dictionary<string, string>();
    private Dictionary<string, double> doubleFields = new Dictionary<string, double>();
    /// <summary>
    /// Must match BinaryBufferReader's SIGNATURE, or the reader ignores the whole buffer.
    /// </summary>
    private static int SIGNATURE = 0x52425449;

    public BinaryBufferWriter() {
    }

    /// <summary>
    /// Adding the same name again with the same type replaces the earlier value.
    /// </summary>
    public void AddField(string name, int field) {
        intFields[name] = field;
    }

    public void AddField(string name, float field) {
        floatFields[name] = field;
    }

    public void AddField(string name, long field) {
        longFields[name] = field;
    }

    public void AddField(string name, bool field) {
        boolFields[name] = field;
    }

    public void AddField(string name, string field) {
        stringFields[name] = field;
    }

    public void AddField(string name, double field) {
        doubleFields[name] = field;
    }

    /// <summary>
    /// A single int field "hp" gives a header of 12 + (3 + 4) = 19 bytes, so its entry stores
    /// offset 19 and the result is 23 bytes long. The layout is: signature at 0, count at 4, "hp"
    /// and its zero at 8, offset at 11, sentinel at 15, value at 19.
    /// </summary>
    public virtual byte[] Serialize() {
        int valuesOffset;
        int metaDataSize = 0;

        // signature, table size and end sentinel
        int currentOffset = 12;
        // Running position inside the value stream; it becomes each field's relative offset and
        // ends as the total value size.
        valuesOffset = 0;

        Dictionary<string, int> offsetLookup = new Dictionary<string, int>();

        // Only the stream's starting capacity, which ignores strings; a MemoryStream grows as
        // needed.
        int valueTableSize = (4 * intFields.Count) + (4 * floatFields.Count) + (8 * longFields.Count) + (1 * boolFields.Count) + 100;
        byte[] result = null;

        using(MemoryStream valueTableStream = new MemoryStream(valueTableSize)) {
            foreach(KeyValuePair<string, int> pair in intFields) {
                // Each header entry costs the name's UTF-8 bytes, one zero byte and a four-byte
                // offset, whatever the value type.
                int keySize = Encoding.UTF8.GetByteCount(pair.Key) + 1; // include the null byte
                int valueOffsetSize = 4; // 32-bit int
                currentOffset += (keySize + valueOffsetSize);

                // this is where the value will eventually go
                offsetLookup[pair.Key] = valuesOffset;
                valuesOffset += 4; // 32-bit field

                // add the builder's value now
                valueTableStream.Write(BitConverter.GetBytes(pair.Value), 0, 4);
            }

            foreach(KeyValuePair<string, float> pair in floatFields) {
                int keySize = Encoding.UTF8.GetByteCount(pair.Key) + 1; // include the null byte
                int valueOffsetSize = 4; // 4 byte offset
                currentOffset += (keySize + valueOffsetSize);

                offsetLookup[pair.Key] = valuesOffset;
                valuesOffset += 4; // 32-bit field

                // collect values now
                valueTableStream.Write(BitConverter.GetBytes(pair.Value), 0, 4);
            }

            foreach(KeyValuePair<string, long> pair in longFields) {
                int keySize = Encoding.UTF8.GetByteCount(pair.Key) + 1; // include the null byte
                int valueOffsetSize = 4;
                currentOffset += (keySize + valueOffsetSize);

                offsetLookup[pair.Key] = valuesOffset;
                valuesOffset += 8;

                // collect values now
                valueTableStream.Write(BitConverter.GetBytes(pair.Value), 0, 8);
            }

            foreach(KeyValuePair<string, string> pair in stringFields) {
                int keySize = Encoding.UTF8.GetByteCount(pair.Key) + 1;
                int valueOffsetSize = 4;
                currentOffset += (keySize + valueOffsetSize);

                offsetLookup[pair.Key] = valuesOffset;
                int stringSize = Encoding.UTF8.GetByteCount(pair.Value);
                // A string takes its UTF-8 byte count plus a terminating zero, which is what the
                // reader scans for.
                valuesOffset += stringSize;

                valueTableStream.Write(Encoding.UTF8.GetBytes(pair.Value), 0, stringSize);
                valuesOffset += 1;
                valueTableStream.WriteByte((byte) 0);
            }

            foreach(KeyValuePair<string, bool> pair in boolFields) {
                int keySize = Encoding.UTF8.GetByteCount(pair.Key) + 1;
                int valueOffsetSize = 4;
                currentOffset += (keySize + valueOffsetSize);

                offsetLookup[pair.Key] = valuesOffset;
                // BitConverter.GetBytes on a bool yields a single byte, 1 or 0.
                valuesOffset += 1;

                // add the builder's value now
                valueTableStream.Write(BitConverter.GetBytes(pair.Value), 0, 1);
            }

            foreach(KeyValuePair<string, double> pair in doubleFields) {
                int keySize = Encoding.UTF8.GetByteCount(pair.Key) + 1;
                int valueOffsetSize = 4;
                currentOffset += (keySize + valueOffsetSize);

                offsetLookup[pair.Key] = valuesOffset;
                valuesOffset += 8;

                // add the builder's value now
                valueTableStream.Write(BitConverter.GetBytes(pair.Value), 0, 8);
            }

            // metaDataSize now equals the full header size, which is where the value block begins.
            metaDataSize += currentOffset;
            result = new byte[metaDataSize + valuesOffset];

            // add the signature
            int textOffset = 0;
            Buffer.BlockCopy(BitConverter.GetBytes(SIGNATURE), 0, result, textOffset, 4);
            textOffset += 4;

            // add the table size
            Buffer.BlockCopy(BitConverter.GetBytes(offsetLookup.Count), 0, result, textOffset, 4);
            textOffset += 4;

            // Entry order follows the dictionary's enumeration; the reader does not depend on it,
            // since each entry holds its own absolute offset.
            foreach(KeyValuePair<string, int> pair in offsetLookup) {
                int keyBytes = Encoding.UTF8.GetByteCount(pair.Key);
                Buffer.BlockCopy(Encoding.UTF8.GetBytes(pair.Key), 0, result, textOffset, keyBytes);
                textOffset += keyBytes;

                result[textOffset] = 0; // have to null terminate this
                textOffset += 1;

                // Relative offset plus header size gives the absolute position of the value in the
                // result.
                Buffer.BlockCopy(BitConverter.GetBytes(metaDataSize + pair.Value), 0, result, textOffset, 4);
                textOffset += 4;
            }

            // sentinel value for end of table
            int sentinel = 0;
            // Four zero bytes after the last entry; the reader stops by the field count rather
            // than by this value.
            Buffer.BlockCopy(BitConverter.GetBytes(sentinel), 0, result, textOffset, 4);
            textOffset += 4;

            // copy values to end (saves a lot of processing by doing 1 copy)
            int dataOffset = metaDataSize;
            // GetBuffer returns the stream's whole backing array, which can be longer than the
            // data, so copying exactly valuesOffset bytes takes only what was written.
            Buffer.BlockCopy(valueTableStream.GetBuffer(), 0, result, dataOffset, valuesOffset);
        }

        return result;
    }

    // for debugging
    public string DumpAsText() {
        // Lists fields grouped by type in the order int, float, long, bool, string, double, one
        // "name : value" line each. This differs from the order used in Serialize, and numbers use
        // the current culture's ToString.
        StringBuilder buffer = new StringBuilder();

        foreach(KeyValuePair<string, int> pair in intFields) {
            buffer.Append(pair.Key);
            buffer.Append(" : ");
            buffer.Append(pair.Value.ToString());
            buffer.Append ("\n");
        }

        foreach(KeyValuePair<string, float> pair in floatFields) {
            buffer.Append(pair.Key);
            buffer.Append(" : ");
            buffer.Append(pair.Value.ToString());
            buffer.Append ("\n");
        }

        foreach(KeyValuePair<string, long> pair in longFields) {
            buffer.Append(pair.Key);
            buffer.Append(" : ");
            buffer.Append(pair.Value.ToString());
            buffer.Append ("\n");
        }

        foreach(KeyValuePair<string, bool> pair in boolFields) {
            buffer.Append(pair.Key);
            buffer.Append(" : ");
            buffer.Append(pair.Value.ToString());
            buffer.Append ("\n");
        }

        foreach(KeyValuePair<string, string> pair in stringFields) {
            buffer.Append(pair.Key);
            buffer.Append(" : ");
            buffer.Append(pair.Value);
            buffer.Append ("\n");
        }

        foreach(KeyValuePair<string, double> pair in doubleFields) {
            buffer.Append(pair.Key);
            buffer.Append(" : ");
            buffer.Append(pair.Value.ToString());
            buffer.Append ("\n");
        }

        return buffer.ToString();
    }
}
