/*
 * Holds a Base64-decoded byte blob, an integer array and an integer key, and Data() hands all
 * three to a static helper and returns that helper's result. The byte array is decoded once, when
 * the static fields are initialised, and every call to Data() passes that same array again.
 * IsPopulated is fixed to true, so the null branch in Data() is not taken with the values shown.
 */
namespace UnityEngine.Purchasing.Security {
    public class AppleTangle
    {
        /// <summary>
        /// Decoded from Base64 during static initialisation, so a malformed string would make the
        /// first use of this class fail rather than a later call.
        /// </summary>
        private static byte[] data = System.Convert.FromBase64String("7OcDdd0+8iKtb05Ksr12NLdtEKgXHVkaFhcdEA0QFhcKWRYfWQwKHHR/cFP/Mf+OdHh4fHx5evt4eHklduREilIwUWOxh7fMwHegJ2WvskQQHxAaGA0QFhdZOAwNERYLEA0ASF2bkqjOCaZ2PJhes4gUAZSezG5u9gr4Gb9iInBW68uBPTGJGUHnbIwJFRxZKxYWDVk6OElnbnRJT0lNS9LaCOs+Kiy41lY4yoGCmgm0n9o1X0ldf3osfXJqZDgJCRUcWTocCw1EXx5Z80oTjnT7tqeS2laAKhMiHUxLSE1JSk8jbnRKTElLSUBLSE1JZvz6/GLgRD5Oi9DiOfdVrcjpa6G5GkoOjkN+VS+So3ZYd6PDCmA2zB1MWmwybCBkyu2Oj+XntinDuCEpT+A1VAHOlPXipYoO4osPqw5JNriwYAuMJHesBibii1x6wyz2NCR0iDwHZjUSKe848L0NG3Jp+jj+SvP4fpUEQPryKlmqQb3IxuM2cxKGUoVT/zH/jnR4eHx8eUkbSHJJcH96LB72cc1ZjrLVVVkWCc9GeEn1zjq2WTo4Sft4W0l0f3BT/zH/jnR4eHjISSGVI31L9RHK9mSnHAqGHiccxQY40eGAqLMf5V0SaKnawp1iU7pmA0n7eA9Jd396LGR2eHiGfX16e3h8eXr7eHZ5Sft4c3v7eHh5nejQcHEnSft4aH96LGRZfft4cUn7eH1Jf3osZHd9b31tUqkQPu0PcIeNEvRvSW1/eix9emp0OAkJFRxZKxYWDRsVHFkKDRgXHRgLHVkNHAsUClkYFRxZMBcaV0hfSV1/eix9cmpkOAkg3nxwBW45L2hnDarO8lpCPtqsFg4OVxgJCRUcVxoWFFYYCQkVHBoY+3h5f3BT/zH/jhodfHhJ+ItJU39KTyNJG0hySXB/eix9f2p7LCpIaklof3osfXNqczgJCRUcWTAXGldIKxwVEBgXGhxZFhdZDREQClkaHAtJ+33CSft62tl6e3h7e3h7SXR/cFZJ+Lp/cVJ/eHx8fnt7SfjPY/jKVVkaHAsNEB8QGhgNHFkJFhUQGgAAWRgKCgwUHApZGBoaHAkNGBcaHHFSf3h8fH57eG9nEQ0NCQpDVlYO8mDwp4AyFYx+0ltJe5FhR4EpcKpZFh9ZDREcWQ0RHBdZGAkJFRAaGMxD1I12d3nrcshYb1cNrEV0ohtv+W1SqRA+7Q9wh40S9Fc5344+NAagTwa4/iyg3uDASzuCoawI5wfYKw0QHxAaGA0cWRsAWRgXAFkJGAsNx40K4perHXayADZNodtHgAGGErEwoQ/mSm0c2A7tsFR7enh5eNr7eNGlB1tMs1ysoHavEq3bXVpojtjVCxgaDRAaHFkKDRgNHBQcFw0KV0kJFRxZOhwLDRAfEBoYDRAWF1k4DH1/anssKkhqSWh/eix9c2pzOAkJf0l2f3osZGp4eIZ9fEl6eHiGSWQNERYLEA0ASG9JbX96LH16anQ4CVkYFx1ZGhwLDRAfEBoYDRAWF1kJzmLE6jtda1O+dmTPNOUnGrEy+W5XOd+OPjQGcSdJZn96LGRafWFJb2boomc+KZJ8lCcA/VSST9suNSyVKdPzrKOdhalwfk7JDAxY");

        /// <summary>
        /// Holds 61 entries and is passed unchanged, together with key, as the second argument to
        /// the helper in Data().
        /// </summary>
        private static int[] order = new int[] { 18, 43, 47, 22, 11, 53, 55, 55, 24, 10, 56, 55, 49, 57, 20, 48, 19, 25, 51, 43, 21, 57, 26, 25, 28, 57, 33, 30, 49, 42, 33, 52, 36, 34, 49, 56, 38, 51, 51, 44, 40, 56, 43, 56, 57, 51, 58, 57, 50, 49, 54, 58, 55, 57, 56, 57, 58, 59, 59, 59, 60 };
        private static int key = 121;

        public static readonly bool IsPopulated = true;

        /// <summary>
        /// Callers must be ready for a null result, which this method returns without calling the
        /// helper whenever IsPopulated is false.
        /// </summary>
        public static byte[] Data() {
            if (IsPopulated == false)
                return null;
            return Obfuscator.DeObfuscate(data, order, key);
        }
    }
}
