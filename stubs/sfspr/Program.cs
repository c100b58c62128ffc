// Stand-in for the signing utility sfspr.exe (outside code, not in this tree), written from its
// caller DssController.SignFile: sfspr "source" "privateKeyFile" "publicKeyFile" -byteswap=no
// signs the source with the DSA private key and writes source + ".sgn". The keys are .NET DSA key
// XML (DSA.ToXmlString); the pair in use was made fresh for this stand-in. The signed file is the
// source followed by the base64 DSA-SHA1 signature in an XML comment, so a signed XML document
// stays XML. The signature is checked against the public key first; keys that do not belong
// together give exit code 1 and no .sgn file.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Sfspr
{
    public static class Program
    {
        public const string SignaturePrefix = "<!--DSS-SHA1:";
        public const string SignatureSuffix = "-->";

        public static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: sfspr sourceFile privateKeyFile publicKeyFile [-byteswap=no]");
                return 2;
            }

            try
            {
                byte[] source = File.ReadAllBytes(args[0]);
                byte[] signature;
                using (DSACryptoServiceProvider privateKey = new DSACryptoServiceProvider())
                using (DSACryptoServiceProvider publicKey = new DSACryptoServiceProvider())
                {
                    privateKey.FromXmlString(File.ReadAllText(args[1]));
                    publicKey.FromXmlString(File.ReadAllText(args[2]));
                    signature = privateKey.SignData(source);
                    if (!publicKey.VerifyData(source, signature))
                    {
                        Console.Error.WriteLine("sfspr: the private key does not match the public key");
                        return 1;
                    }
                }

                using (FileStream signedFile = File.Create(args[0] + ".sgn"))
                {
                    signedFile.Write(source, 0, source.Length);
                    byte[] trailer = Encoding.ASCII.GetBytes(SignaturePrefix + Convert.ToBase64String(signature) + SignatureSuffix);
                    signedFile.Write(trailer, 0, trailer.Length);
                }
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("sfspr: " + e.Message);
                return 1;
            }
        }
    }
}
