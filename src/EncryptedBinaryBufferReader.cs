/// <summary>
/// Undoes EncryptedBinaryBufferWriter's byte chaining in place on the caller's array, then parses
/// normally. Each byte is XORed with its predecessor from the end backward, so every predecessor is
/// still encoded when used.
/// </summary>
public class EncryptedBinaryBufferReader : BinaryBufferReader {
    public EncryptedBinaryBufferReader(byte[] buffer) : base(buffer) {
    }

    protected override void Deserialize(byte[] buffer) {

        if(buffer != null) {
            for(int i = buffer.Length - 1; i > 0; i--) {
                buffer[i] = (byte)(buffer[i] ^ buffer[i - 1]);
            }
        }

        base.Deserialize(buffer);
    }
}
