/// <summary>
/// Serializes normally, then XORs each byte after the first with the already transformed byte
/// before it, so each output byte is the XOR of all input bytes up to it.
/// </summary>
public class EncryptedBinaryBufferWriter : BinaryBufferWriter {
    public EncryptedBinaryBufferWriter() : base() {
    }

    public override byte[] Serialize() {
        byte[] result = base.Serialize();

        for(int i = 1; i < result.Length; i++) {
            result[i] = (byte) (result[i] ^ result[i - 1]);
        }

        return result;
    }
}
