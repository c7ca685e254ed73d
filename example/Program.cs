using System;
using System.Text;
using System.Security.Cryptography;
using IxdeVio;

/*
 * Example: signs a text on a standard DSTU 4145 curve and checks the signature.
 * Arguments: degree, basis (pb or onb), text; default 257 pb "message".
 */
class Program
{
	static int Main( string[] args )
	{
		int m = args.Length > 0 ? int.Parse(args[0]) : 257;
		bool onb = args.Length > 1 && args[1] == "onb";
		String text = args.Length > 2 ? args[2] : "message";
		Ecc4145 ecc = new Ecc4145(RandomNumberGenerator.Create());

		if ( ! ecc.SetStdCurve(m,onb) || ! ecc.SetStdBasePoint() ) {
			Console.WriteLine("No standard curve of degree " + m + " in " + ( onb ? "onb" : "pb" ));
			return 1;
		}
		BigInt d = ecc.GeneratePrivateKey();
		EcPoint Q = ecc.CalcPublicKey(d);
		byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(text));
		byte[] sign = ecc.Sign(d,hash);

		Console.WriteLine("public key x: " + ecc.ToString(Q.x));
		Console.WriteLine("public key y: " + ecc.ToString(Q.y));
		Console.WriteLine("signature:    " + Convert.ToHexString(sign));
		Console.WriteLine("check:        " + ecc.Check(Q,hash,sign));
		return 0;
	}
}
