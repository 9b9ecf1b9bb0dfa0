/*
 * Derives an AES-128 key from an ECDH P-256 agreement with a peer and uses it to encrypt or
 * decrypt whole buffers in CBC mode. The peer key is given as 64 raw bytes, X then Y, the same
 * layout GetPublicKeyBytes produces for this side. Each encrypt or decrypt call repeats the
 * agreement, and both ends get the same key and IV from it.
 */
using System;
using System.Security.Cryptography;

namespace DeviceInterfaceLib.Helpers
{
    public static class KeyExchangeAndAesWrapper
    {
        /// <summary>
        /// ECDH P-256 key agreement; the 32-byte shared secret is split into the AES-128 key and IV.
        /// </summary>
        public class EcDiffieHellman
        {
            /// <summary>
            /// The local key pair lives as long as this object, so every exchange uses the same
            /// public key.
            /// </summary>
            private readonly ECDiffieHellman ecdh_ = ECDiffieHellman.Create(ECCurve.NamedCurves.nistP256);

            /// <summary>
            /// The raw 64-byte public key, X then Y.
            /// </summary>
            public byte[] GetPublicKeyBytes()
            {
                ECParameters p = ecdh_.ExportParameters(false);
                byte[] key = new byte[64];
                // P-256 coordinates are 32 bytes each, so together they fill the 64-byte buffer
                // exactly.
                Buffer.BlockCopy(p.Q.X, 0, key, 0, 32);
                Buffer.BlockCopy(p.Q.Y, 0, key, 32, 32);
                return key;
            }

            public byte[] EncryptGCQ(byte[] peerPublicKey, byte[] plaintext)
            {
                using (Aes aes = CreateAes(peerPublicKey))
                {
                    return aes.EncryptCbc(plaintext, aes.IV);
                }
            }

            public byte[] DecryptGCQ(byte[] peerPublicKey, byte[] ciphertext)
            {
                using (Aes aes = CreateAes(peerPublicKey))
                {
                    return aes.DecryptCbc(ciphertext, aes.IV);
                }
            }

            private Aes CreateAes(byte[] peerPublicKey)
            {
                // The slices need at least 64 bytes; a shorter key throws.
                using var peer = ECDiffieHellman.Create(new ECParameters
                {
                    Curve = ECCurve.NamedCurves.nistP256,
                    Q = new ECPoint { X = peerPublicKey[..32], Y = peerPublicKey[32..64] }
                });
                byte[] secret = ecdh_.DeriveRawSecretAgreement(peer.PublicKey);
                Aes aes = Aes.Create();
                aes.KeySize = 128;
                aes.Key = secret[..16];
                aes.IV = secret[16..32];
                return aes;
            }
        }
    }
}
