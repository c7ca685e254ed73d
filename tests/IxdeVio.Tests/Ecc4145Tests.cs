/*
 * Exercises the DSTU 4145 classes through xUnit: big integer arithmetic, choice and validation of
 * fields and curves, parameter lookup by encoded OID, a fixed signature vector, signing and
 * checking, point compression, conversions and point arithmetic. Each test builds its own Ecc4145,
 * so no state passes between tests. StdCurve gives a ready standard curve. FixedRng replaces the
 * random source where a test needs a known value.
 */
using System;
using System.Security.Cryptography;
using Xunit;

namespace IxdeVio.Tests
{
	/* Random number generator that yields fixed bytes. */
	class FixedRng : RandomNumberGenerator
	{
		/// <summary>
		/// Bytes handed out on every request, the same ones each time.
		/// </summary>
		private byte[] v;

		public FixedRng( byte[] v )
		{
			this.v = v;
		}

		/// <summary>
		/// Copies as many bytes of v as fit; bytes of data past v.Length keep whatever they already
		/// held.
		/// </summary>
		public override void GetBytes( byte[] data )
		{
			Array.Copy(v,data,Math.Min(v.Length,data.Length));
		}
	}

	public class Ecc4145Tests
	{
		/// <summary>
		/// Fails the test at once if either the curve or its base point cannot be set, so every
		/// caller gets an instance ready to sign.
		/// </summary>
		private static Ecc4145 StdCurve( int m, bool onb )
		{
			Ecc4145 ecc = new Ecc4145(RandomNumberGenerator.Create());

			Assert.True(ecc.SetStdCurve(m,onb));
			Assert.True(ecc.SetStdBasePoint());
			return ecc;
		}

		[Fact]
		public void BigIntArithmetic()
		{
			BigInt a = new BigInt("400000000000000000002BEC12BE2262D39BCF14D",16);
			BigInt b = new BigInt("183F60FDF7951FF47D67193F8D073790C1C9B5A3E",16);
			BigInt n = new BigInt("3FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFBA3175458009A8C0A724F02F81AA8A1FCBAF80D90C7A95110504CF",16);

			Assert.Equal("60FD83F7DE547FD1F59CA78E4C057B819600BD2A6CD384942EE14045EBDF202402A6379A6EE3682A6",a.multiply(b).ToString());
			Assert.Equal("2A3B24BEBFD84C7097D01FE7A100F34A7518E39889BAC64EA21744F386E7DF463D0F",n.divide(b).ToString());
			// Fermat's condition for base 3, which holds when n is prime.
			Assert.Equal(BigInt.ONE,BigInt.valueOf(3).modPow(n.subtract(BigInt.ONE),n));
		}

		[Fact]
		public void Fields()
		{
			Ecc4145 ecc = new Ecc4145(RandomNumberGenerator.Create());

			Assert.True(ecc.SetStdField(163,false));
			Assert.Equal(new int[] { 163, 7, 6, 3 },ecc.GetBaseField());
			Assert.True(ecc.SetStdField(173,true));
			Assert.Equal(new int[] { 173, 0, 0, 0 },ecc.GetBaseField());
			Assert.True(ecc.VerifyParams(1));
			/* Irreducible and reducible trinomials of degree 167. */
			Assert.True(ecc.SetBaseField(167,35,0,0));
			Assert.True(ecc.VerifyParams(1));
			Assert.True(ecc.SetBaseField(167,7,0,0));
			// The trinomial with k = 35 passes VerifyParams(1) and the one with k = 7 is rejected,
			// although both have a degree in the table.
			Assert.False(ecc.VerifyParams(1));
			/* j without l, normal basis with j, degree not in the table. */
			Assert.False(ecc.SetBaseField(163,7,6,0));
			Assert.False(ecc.SetBaseField(173,0,2,1));
			Assert.False(ecc.SetBaseField(170,5,0,0));
			Assert.False(ecc.SetStdCurve(170,false));
			Assert.False(ecc.SetStdCurve(163,true));
		}

		[Fact]
		public void StandardCurvesPassVerification()
		{
			// The same degrees as BaseField.PbTab; the ONB list below matches OnbTab.
			foreach ( int m in new int[] { 163, 167, 173, 179, 191, 233, 257, 307, 367, 431 } ) {
				Assert.True(StdCurve(m,false).VerifyParams(7),m + " pb");
			}
			foreach ( int m in new int[] { 173, 179, 191, 233, 431 } ) {
				Assert.True(StdCurve(m,true).VerifyParams(7),m + " onb");
			}
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void CustomCurve( bool onb )
		{
			Object[] std = StdCurve(233,onb).GetCurve();
			Ecc4145 ecc = new Ecc4145(RandomNumberGenerator.Create());

			Assert.True(ecc.SetStdField(233,onb));
			// Each rejected call changes one argument from the standard set: the first becomes 2,
			// the second becomes zero, and the third grows by one. Only the unchanged set is
			// accepted.
			Assert.False(ecc.SetCurve(2,(uint[])std[1],(BigInt)std[2]));
			Assert.False(ecc.SetCurve(1,ecc.getElement("0"),(BigInt)std[2]));
			Assert.False(ecc.SetCurve(1,(uint[])std[1],((BigInt)std[2]).adds(BigInt.ONE)));
			Assert.True(ecc.SetCurve(1,(uint[])std[1],(BigInt)std[2]));
			// The generated point must pass as a public key and then be accepted as base point
			// before VerifyParams(4) is checked.
			EcPoint P = ecc.GenerateBasePoint();
			Assert.True(ecc.VerifyPublicKey(P));
			Assert.True(ecc.SetBasePoint(P));
			Assert.True(ecc.VerifyParams(4));
		}

		[Fact]
		public void EncodedOids()
		{
			// DER OBJECT IDENTIFIER: tag 6, then 13 content bytes, 15 bytes in all. With oid[12] =
			// 1 and oid[14] = 0 it selects 163 pb; with 2 and 4 it selects 431 onb; oid[14] = 5 is
			// rejected.
			byte[] oid = { 6, 13, 42, 134, 36, 2, 1, 1, 1, 1, 3, 1, 1, 2, 0 };
			Ecc4145 ecc = new Ecc4145(RandomNumberGenerator.Create());

			Assert.True(ecc.SetStdParamsByEncodedOid(oid,0));
			Assert.Equal(new int[] { 163, 7, 6, 3 },ecc.GetBaseField());
			Assert.Equal(StdCurves.GetStandardBasePoint(163,false),ecc.GetBasePoint());
			oid[12] = 2;
			oid[14] = 4;
			Assert.True(ecc.SetStdParamsByEncodedOid(oid,0));
			Assert.Equal(new int[] { 431, 0, 0, 0 },ecc.GetBaseField());
			Assert.Equal(StdCurves.GetStandardBasePoint(431,true),ecc.GetBasePoint());
			oid[14] = 5;
			Assert.False(ecc.SetStdParamsByEncodedOid(oid,0));
		}

		/* DSTU 4145-2002 Appendix B. */
		[Fact]
		public void AppendixBExample()
		{
			byte[] k = Convert.FromHexString("01025E40BD97DB012B7A1D79DE8E12932D247F61C6");
			byte[] hash = Convert.FromHexString("09C9C44277910C9AAEE486883A2EB95B7180166DDF73532EEB76EDAEF52247FF");
			BigInt d = new BigInt("183F60FDF7951FF47D67193F8D073790C1C9B5A3E",16);
			// Reversed so that the fixed generator yields k with its least significant byte first.
			Array.Reverse(k);
			Ecc4145 ecc = new Ecc4145(new FixedRng(k));

			Assert.True(ecc.SetStdCurve(163,false));
			Assert.True(ecc.SetBasePoint(new EcPoint("72D867F93A93AC27DF9FF01AFFE74885C8C540420","02D6CEA958651D601CAA6BACA8469C4390BC635DA")));
			EcPoint Q = ecc.CalcPublicKey(d);
			Assert.Equal(new EcPoint("57DE7FDE023FF929CB6AC785CE4B79CF64ABDC2DA","3EC7A7A400715226850A05CA157AE53A5A6B4A4A4"),Q);
			byte[] sign = ecc.Sign(d,hash);
			// Each half of the signature is (163+7)/8 = 21 bytes. Both halves are reversed to
			// compare with the big-endian hex of the standard, then reversed back before Check.
			Array.Reverse(sign,0,21);
			Array.Reverse(sign,21,21);
			Assert.Equal("0274EA2C0CAA014A0D80A424F59ADE7A93068D08A7" + "02100D86957331832B8E8C230F5BD6A332B3615ACA",Convert.ToHexString(sign));
			Array.Reverse(sign,0,21);
			Array.Reverse(sign,21,21);
			Assert.True(ecc.Check(Q,hash,sign));
		}

		[Fact]
		public void SignAndCheckOnb()
		{
			Ecc4145 ecc = StdCurve(431,true);
			BigInt d = ecc.GeneratePrivateKey();
			EcPoint Q = ecc.CalcPublicKey(d);
			byte[] hash = SHA256.HashData(new byte[] { 1, 2, 3 });
			byte[] sign = ecc.Sign(d,hash);

			Assert.True(ecc.VerifyPublicKey(Q));
			Assert.True(ecc.Check(Q,hash,sign));
			// Flipping one bit of the hash or of the signature must make Check fail, and so must a
			// signature one byte short.
			hash[31] ^= 1;
			Assert.False(ecc.Check(Q,hash,sign));
			hash[31] ^= 1;
			sign[3] ^= 0x10;
			Assert.False(ecc.Check(Q,hash,sign));
			Assert.False(ecc.Check(Q,hash,new byte[sign.Length-1]));
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void PointCompression( bool onb )
		{
			Ecc4145 ecc = StdCurve(233,onb);
			EcPoint Q = ecc.CalcPublicKey(ecc.GeneratePrivateKey());

			// Compression followed by expansion must give back the same point in both bases.
			Assert.Equal(Q,ecc.ExpandPoint(ecc.ShrinkPoint(Q)));
		}

		[Fact]
		public void Conversions()
		{
			Ecc4145 ecc = StdCurve(191,true);
			EcPoint P = ecc.GetBasePoint();
			byte[] b = ecc.toByteArray(P.x);

			// For m = 191, toByteArray gives (191+7)/8 = 24 bytes, which must equal BaseSize.
			Assert.Equal(ecc.BaseSize,b.Length);
			Assert.Equal(P.x,ecc.fromByteArrayEl(b));
			Assert.Equal(P,new EcPoint(b,ecc.toByteArray(P.y)));
			Array.Reverse(b);
			Assert.Equal(P.x,ecc.fromByteArrayLsbEl(b));
			Assert.Equal(P,new EcPoint(ecc.ToString(P.x),ecc.ToString(P.y)));
			Assert.Equal(P.x,ecc.getElement(ecc.toByteArray(P.x)));
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void PointArithmetic( bool onb )
		{
			Ecc4145 ecc = StdCurve(179,onb);
			EcPoint P = ecc.GetBasePoint();
			EcPoint P2 = P.newCopy();
			EcPoint P3 = ecc.ScalarMul(BigInt.valueOf(3),P);

			// AfSum adds into its first argument, so a copy keeps P intact. After two additions P2
			// = 3P.
			ecc.AfSum(P2,P);
			Assert.Equal(ecc.ScalarMul(BigInt.valueOf(2),P),P2);
			ecc.AfSum(P2,P);
			Assert.Equal(P3,P2);
			// Multiplying by the third curve value gives the point at infinity.
			Assert.True(ecc.ScalarMul((BigInt)ecc.GetCurve()[2],P).isInfinity());
		}

		[Fact]
		public void WithoutRandomNumberGenerator()
		{
			// Without a generator, curve setup still succeeds, but key generation and signing
			// return null and VerifyParams(2) fails.
			Ecc4145 ecc = new Ecc4145();

			Assert.Null(ecc.GeneratePrivateKey());
			Assert.True(ecc.SetStdCurve(163,false));
			Assert.True(ecc.SetStdBasePoint());
			Assert.Null(ecc.GeneratePrivateKey());
			Assert.Null(ecc.Sign(BigInt.ONE,new byte[32]));
			Assert.False(ecc.VerifyParams(2));
		}
	}
}
