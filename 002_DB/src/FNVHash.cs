/// <summary>
/// Hashes a string or char array with the FNV-1a step on each UTF-16 char: the char is xored into
/// the running value, which is then multiplied by the prime and allowed to overflow. The 32-bit and
/// 64-bit results are returned reinterpreted as signed int and long. An empty input returns the
/// start value.
/// </summary>
public class FNVHash {
    public FNVHash() {
    }

    private static ulong FNV_64_INIT = 14695981039346656037UL;
    private static ulong FNV_64_PRIME = 1099511628211UL;
    private static uint FNV_32_INIT = 2166136261u;
    private static uint FNV_32_PRIME = 16777619;

    public static int hash32(char[] k) {
        uint hash = FNV_32_INIT;

        int len = k.Length;
        for(int i = 0; i < len; i++) {
            hash ^= (uint)k[i];
            hash *= FNV_32_PRIME;
        }

        return (int)hash;
    }

    public static long hash64(char[] k) {
        ulong hash = FNV_64_INIT;

        int len = k.Length;
        for(int i = 0; i < len; i++) {
            hash ^= (ulong)k[i];
            hash *= FNV_64_PRIME;
        }

        return (long)hash;
    }

    public static int hash32(string k) {
        return hash32(k.ToCharArray());
    }

    public static long hash64(string k) {
        return hash64(k.ToCharArray());
    }
}
