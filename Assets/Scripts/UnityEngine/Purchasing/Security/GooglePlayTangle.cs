/*
 * Holds a Base64-decoded byte blob, a 15-entry integer array and the key 80; Data() returns null
 * when IsPopulated is false and otherwise returns what a static helper produces from those three
 * values.
 */
namespace UnityEngine.Purchasing.Security {
    public class GooglePlayTangle {
        /// <summary>
        /// Decoded once during static initialisation, before any member of the class is first used.
        /// </summary>
        private static byte[] data = System.Convert.FromBase64String("WQsaqS5e9rgNycfOGVUVIMI4bvskEnJlb0S/W5i6tpcc8eii4mOFP93HYxSM+5cLKzra0hpqzkCd5Otg2pbleIeSwGUa2T/rYJKhLZFIVjzm36M4WRlyf/ztboN02Fffu9g7ziyLYX7gyDD8NgpzpC01jjkvNjFkhQBCmyTtzAK8/YDdCb0/T4S2UqNg0lFyYF1WWXrWGNanXVFRUVVQU3h/GhBxNV6wS9BaZNn/Zygkf9VtFASodB44oj0LdL6dxGRcj9RjJBWBmEU/n78AXFBQb7hUPUGCt+i38hqUStU7fG0m50cCja6s86RBMdyP0lFfUGDSUVpS0lFRUOGSXq/ymi9pz2nyIznN1kpQn1tw3jgCqwtxL8RRb5qgevFt/1JTUVBR");
        private static int[] order = new int[] { 11,4,12,10,5,13,7,11,12,10,11,12,13,13,14 };
        private static int key = 80;

        public static readonly bool IsPopulated = true;

        public static byte[] Data() {
            if (IsPopulated == false)
                return null;
            return Obfuscator.DeObfuscate(data, order, key);
        }
    }
}
