using System;
using System.Security.Cryptography;

namespace IxdeVio
{
	/*
	 * Class implements arithmetic operations of fixed precision integers.
	 */
	public class BigInt
	{
		/* The number of 32-bit values is the arithmetic
		 * applied to limit the maximum size of the calculated
		 * integer numbers.
		 */
		private const int FM = 16;
		private const ulong UINTMASK = 0xffffffffL;

		/* Internal representation of a large integer. */
		private uint[] A;

		/* Large integers greater than 512 bits overflow. */
		private BigInt()
		{
			A = new uint[FM];
		}

		private BigInt( uint[] a ) : this()
		{
			int n = FM;

			if ( a.Length < FM ) {
				n = a.Length;
			}
			for ( int i = 0; i < n; ++i ) {
				this.A[i] = a[i];
			}
		}

		public BigInt( byte[] a ) : this()
		{
			int n = FM*4;

			if ( a.Length < FM*4 ) {
				n = a.Length;
			}
			for ( int i = 0; i < n; ++i ) {
				// Bytes are big-endian: the last byte lands in the low byte of A[0], e.g.
				// {0x01,0x02,0x03} gives A[0] = 0x010203. Only the last 64 bytes are used.
				A[i>>2] |= (uint)a[a.Length-1-i] << (i&3)*8;
			}
		}

		public BigInt( string s, int radix ) : this()
		{
			if ( radix != 16 ) {
				throw new ArgumentException("Radix not supported");
			}
			int i = 0;
			for ( int j = s.Length-1; j >= 0; --j ) {
				// The rightmost digit is the lowest nibble of A[0], eight digits per word. More
				// than 128 digits index past A and throw; a non-hex character makes Convert throw.
				A[i>>3] |= Convert.ToUInt32(s.Substring(j,1),radix) << (i&7)*4;
				++i;
			}
		}

		public void Cleanup()
		{
			Array.Clear(A,0,FM);
		}

		public static readonly BigInt ZERO = valueOf(0);
		public static readonly BigInt ONE = valueOf(1);

		public static BigInt valueOf( int a )
		{
			BigInt n = new BigInt();

			// Negative values are sign-extended over all FM words, so -1 becomes 2^512-1;
			// compareTo treats every value as unsigned.
			n.A[0] = (uint)a;
			if ( a < 0 ) {
				for ( int i = 1; i < FM; ++i ) {
					n.A[i] = UInt32.MaxValue;
				}
			}
			return n;
		}

		public bool testBit( int bit )
		{
			/* Bits above 512 are always equal to zero. */
			if ( bit >= 32*FM )
				return false;
			/* Otherwise, we find the corresponding bit. */
			return ( ( A[bit>>5] & ( 1<<(bit&31) ) ) != 0 );
		}

		/* Returns the length of the number in bits. */
		public int bitLength()
		{
			int i = FM-1;
			int l = 0;
			uint n;
			/* Find the first non-zero value. */
			for ( ; i != 0 && A[i] == 0; --i );
			n = A[i];
			while ( n != 0 ) {
				n >>= 1;
				++l;
			}
			/* 32 bits for each word below word i, plus the bits of word i. */
			return i*32+l;
		}

		public int signum()
		{
			for ( int i = 0; i < FM; ++i ) {
				if ( A[i] != 0 ) {
					return 1;
				}
			}
			return 0;
		}

		/* Returns an array of bytes big-endian format (byte array big-endian). */
		public byte[] toByteArray()
		{
			int i;
			// One byte more than bitLength/8, so a leading 0x00 appears when the length is a
			// multiple of 8, and zero gives {0}.
			int l = (bitLength() >> 3) + 1;
			byte[] m = new byte[l];

			for ( i = 0; i < l; ++i ) {
				m[l-1-i] = (byte)(A[i>>2] >> (i&3)*8);
			}
			return m;
		}

		public override String ToString()
		{
			string t = "0123456789ABCDEF";
			string s = "";
			int i;
			uint c;
			/* Hex notation number. */
			for ( i = FM*8-1; i >= 0; --i ) {
				c = A[i/8] >> (i%8)*4 & 0xf;
				// Leading zero digits are dropped; i == 0 keeps a single "0" for zero.
				if ( c != 0 || s != "" || i == 0 ) {
					s += t[(int)c];
				}
			}
			return s;
		}

		public override bool Equals( Object b )
		{
			if ( ! ( b is BigInt ) ) {
				return false;
			}
			for ( int i = 0; i < FM; ++i ) {
				if ( ((BigInt)b).A[i] != A[i] ) {
					return false;
				}
			}
			return true;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/* Absolute left shift. */
		private void ShlA( uint[] v, int n )
		{
			int i, l;

			l = v.Length;
			i = n>>5;
			if ( i != 0 ) {
				// Whole words move first, then the remaining bits one at a time; bits past the top
				// word are lost. n>>5 must not exceed v.Length.
				Array.Copy(v,0,v,i,l-i);
				Array.Clear(v,0,i);
				n &= 31;
			}
			for ( i = 0; i < n; ++i ) {
				int j;
				for ( j = l-1; j > 0; --j ) {
					v[j] = v[j] << 1 | v[j-1] >> 31;
				}
				v[0] = v[0] << 1;
			}
		}

		/* Absolute right shift */
		private void ShrA( uint[] v, int n )
		{
			int i, l;

			l = v.Length;
			i = n>>5;
			if ( i != 0 ) {
				// Bits shifted out of word 0 are lost and zeros enter at the top.
				Array.Copy(v,i,v,0,l-i);
				Array.Clear(v,l-i,i);
				n &= 31;
			}
			for ( i = 0; i < n; ++i ) {
				int j;
				for ( j = 0; j < l-1; ++j ) {
					v[j] = v[j] >> 1 | v[j+1] << 31;
				}
				v[l-1] = v[l-1] >> 1;
			}
		}

		/* Multiplication of a long number by the number of 32-bit. */
		private void MulIntByDw( uint[] a, uint b, uint[] ab )
		{
			ulong p = 0;
			int i;

			for ( i = 0; i < FM; ++i ) {
				// ab needs FM+1 words; the last carry lands in ab[FM]. a[i]*b plus a carry below
				// 2^32 stays below 2^64.
				p = (ulong)a[i] * (ulong)b + (p >> 32);
				ab[i] = (uint)p;
			}
			ab[i] = (uint)(p >> 32);
		}

		/* Subtract a is a*2^(32*ofs) Long number qn. */
		private int SubP1( uint[] a, int ofs, uint[] qn )
		{
			ulong p = 0;
			int i;

			for ( i = 0; i < FM+1; ++i ) {
				// The borrow is bit 32 of the previous difference, because a wrapped ulong has all
				// upper bits set. FM+1 words are handled, matching what MulIntByDw writes.
				p = (ulong)a[ofs+i]-(ulong)qn[i]-(p>>32&1);
				a[ofs+i] = (uint)p;
			}
			return ( p >> 32 != 0 ) ? -1 : 0;
		}

		/* Add a is a*2^(32*ofs) Long number qn. */
		private void AddPC( uint[] a, int ofs, uint[] n )
		{
			ulong r = 0;
			int i;

			for ( i = 0; i < FM; ++i ) {
				r = (r >> 32)+a[ofs+i]+n[i];
				a[ofs+i] = (uint)r;
			}
			// The carry out of the top word is dropped; it cancels the borrow SubP1 reported.
			r = (r >> 32)+a[ofs+i];
			a[ofs+i] = (uint)r;
		}

		/* Compare with (34z[zix]+33z[zix-1]+32z[zix-2])
		 *                         nTop*q.
		 * nTop = n[mx-1]*34 + n[mx-2]*33 n - expanded.
		 * q < 2^32.
		 */
		private bool CmpQnGz( uint q, ulong nTop, uint[] z, int zix )
		{
			// nTop>>32 is n[FM-1] and nTop & UINTMASK is n[FM-2]; each product with q stays below
			// 2^64.
			ulong num = (nTop>>32)*q;
			ulong k = ((ulong)z[zix]<<32)+z[zix-1];

			/* We can not compare the full size of the numbers, since this can
			 * be overflow.
			 */
			if ( num > k ) {
				/* This pattern does q, that makes the number n*q
				 * greater than the number z, in which each can
				 * no more than 2^32.
				 */
				return true;
			}
			k -= num;
			if ( k >= 1L << 32 ) {
				/* This pattern does q, that makes the number n*q
				 * appreciably smaller than the number z,
				 * if the difference between them so much that
				 * exceeds 2^32, the comparison ends.
				 */
				return false;
			}
			// k is below 2^32 here, so k<<32 plus one word cannot overflow.
			k = (k<<32)+z[zix-2];
			num = (nTop&UINTMASK)*q;
			if ( num > k ) {
				/* This pattern does q, that makes the number
				 * n*q greater than or equal to z but in
				 * comparable ranges.
				 */
				return true;
			}
			else {
				/* This pattern does q, that makes the number
				 * n*q is approximately equal to z.
				 */
				return false;
			}
		}

		/* Multiplication of two numbers. */
		private uint[] MulToDbl( uint[] b )
		{
			uint[] ab = new uint[FM*2];
			int m;

			/* In this method uses the multiplication of long numbers schoolbook.
			 * Consider the numbers n = n[k..k-(m-1)],
			 * q = q[j..j-(m-1)] , k>=j; then
			 *
			 * n*q = n * SUM[j-(m-1)..j] q[i]*b^i =
			 *	 SUM[k-(m-1)..k] SUM[j-(m-1)..j] n[x-i]*q[i]*b^x =
			 *	 SUM[k+j-2(m-1)..k+j] SUM[k-(m-1)..k] n[x-i]*q[i]*b^x =
			 *	 SUM[k+j-2(m-1)..k+j] b^x SUM[k-(m-1)..k] n[x-i]*q[i],
			 *
			 * where SUB[k-(m-1)..k] n[x-i]*q[i], each next summand must be
			 * complemented by the carry of the previous budget.
			 */

			for ( m = FM-1; m != 0; --m ) {
				// m is the index of b's top nonzero word, so zero rows are skipped; a zero b still
				// runs row 0.
				if ( b[m] != 0 )
					break;
			}
			for ( int i = 0; i <= m; ++i ) {
				ulong p = 0;

				for ( int j = 0; j < FM; ++j ) {
					// (2^32-1)^2 plus ab[j+i] plus a carry is at most 2^64-1, so p never
					// overflows.
					p = (ulong)A[j] * (ulong)b[i] + ab[j+i] + (p >> 32);
					ab[j+i] = (uint)p;
				}
				ab[FM+i] = (uint)(p >> 32);
			}
			return ab;
		}

		/* Addition of two numbers. */
		public BigInt adds( BigInt b )
		{
			BigInt a = new BigInt(A);
			ulong p = 0;
			int i;

			for ( i = 0; i < FM; ++i ) {
				p = (p >> 32) + a.A[i] + b.A[i];
				a.A[i] = (uint)p;
			}
			return a;
		}

		/* Subtraction of two numbers. */
		public BigInt subtract( BigInt b )
		{
			BigInt a = new BigInt(A);
			ulong p = 0;
			int i;

			for ( i = 0; i < FM; ++i ) {
				p = (ulong)a.A[i]-(ulong)b.A[i]-(p>>32&1);
				a.A[i] = (uint)p;
			}
			return a;
		}

		/* Numbers comparison. */
		public int compareTo( BigInt b )
		{
			int i;
			for ( i = FM-1; i >= 0; --i ) {
				if ( A[i] > b.A[i] ) {
					return 1;
				}
				if ( A[i] < b.A[i] ) {
					return -1;
				}
			}
			return 0;
		}

		/* Multiplication of two numbers. */
		public BigInt multiply( BigInt b )
		{
			BigInt n = new BigInt();
			uint[] d = MulToDbl(b.A);
			
			// Only the low FM words are kept, so multiply, pow and adds wrap modulo 2^512;
			// subtract wraps the same way when b is larger.
			for ( int i = 0; i < FM; ++i ) {
				n.A[i] = d[i];
			}
			return n;
		}

		/* Division of two numbers using binary search of a quotient. */
		public BigInt divide( BigInt b )
		{
			BigInt q = new BigInt();
			BigInt r = new BigInt(A);
			int bs;

			/* Remember to normalized the number r is the number q. */
			bs = r.bitLength()-b.bitLength();
			if ( bs < 0 ) {
				return q;
			}
			// b is aligned under the top bit of r, subtracted wherever it fits, and quotient bit
			// bs is set. The remainder is discarded.
			BigInt xn = b.shiftLeft(bs);
			for ( ; bs >= 0; --bs ) {
				/* Search a bit quotient. */
				if ( r.compareTo(xn) >= 0 ) {
					ulong p = 0;
					for ( int i = 0; i < FM; ++i ) {
						p = (ulong)r.A[i]-(ulong)xn.A[i]-(p>>32&1);
						r.A[i] = (uint)p;
					}
					q.A[bs>>5] |= (uint)1 << (bs&31);
				}
				ShrA(xn.A,1);
			}
			return q;
		}

		/* Shift to a fixed number of positions to the left. */
		public BigInt shiftLeft( int n )
		{
			BigInt r = new BigInt(A);
			ShlA(r.A,n);
			return r;
		}

		/* Shift to a fixed number of positions to the right. */
		public BigInt shiftRight( int n )
		{
			BigInt r = new BigInt(A);
			ShrA(r.A,n);
			return r;
		}

		/* Raising to a fixed power. */
		public BigInt pow( int e )
		{
			BigInt n = valueOf(1);
			BigInt x = this;

			/* Loop for each bit of the exponent. */
			for ( ; e != 0; e >>= 1 ) {
				/* If the current bit of the exponent is 1, multiply the result
				 * by the current power; if it is 0, do not.
				 */
				if ( ( e & 1 ) != 0 ) {
					n = n.multiply(x);
				}
				/* Whatever the bit, square the current power. */
				x = x.multiply(x);
			}
			return n;
		}

		/* Addition of two numbers modulo. */
		public BigInt modAdd( BigInt b, BigInt m )
		{
			BigInt r = adds(b);	/* Addition */
			/* If the result of addition is greater than or equal to the modulus, then
			 * subtract the modulus;
			 */
			if ( r.compareTo(m) >= 0 ) {
				r = r.subtract(m);
			}
			return r;
		}

		/* Multiplication of two numbers modulo, using normalized
		 * long division of the double-length product by the modulus.
		 */
		public BigInt modMul( BigInt b, BigInt m )
		{
			uint[] r = MulToDbl(b.A);		/* Multiplication */
			uint[] n = (uint[])m.A.Clone();	/* Module */
			uint[] q = new uint[FM+1];		/* q*n */
			ulong nTop;			/* Normalized top value of n */
			uint qHat;			/* Quotient */
			int x;

			/* Let normalize. */
			x = 32*FM-m.bitLength();

			ShlA(n,x);
			ShlA(r,x);
			nTop = ((ulong)n[FM-1]<<32)+n[FM-2];

			for ( int i = FM*2-1; i >= FM; --i ) {
				/* Evaluate quotient. */
				if ( r[i] == n[FM-1] ) {
					qHat = 0xffffffff;
				}
				else {
					qHat = (uint)( ( ((ulong)r[i]<<32)+r[i-1] ) / n[FM-1] );
				}
				// CmpQnGz is true while qHat times the top two words of n exceeds the top three
				// words of r; each pass lowers the estimate by one.
				while ( CmpQnGz(qHat,nTop,r,i) ) {
					/* Refine the value of the quotient. */
					--qHat;
				}
				MulIntByDw(n,qHat,q);
				// Subtracts qHat*n from the window of r at word i-FM. A borrow means qHat was
				// still one too large, and adding n back once restores the window. Only the
				// remainder is kept, not the quotient.
				if ( SubP1(r,i-FM,q) < 0 ) {
					AddPC(r,i-FM,n);
				}
			}
			// The remainder sits in the low FM words, still shifted by x.
			ShrA(r,x);

			return new BigInt(r);
		}

		/* Raising to a fixed power modulo. */
		public BigInt modPow( BigInt e, BigInt m )
		{
			BigInt n = valueOf(1);
			BigInt x = this;
			// Right-to-left square-and-multiply; e = 0 returns 1. this must be below m, as modMul
			// requires.
			int l = e.bitLength();

			/* Loop for each bit of the exponent. */
			for ( int i=0; i < l; ++i ) {
				/* If the current bit of the exponent is 1, multiply the result
				 * by the current power; if it is 0, do not.
				 */
				if ( e.testBit(i) ) {
					n = n.modMul(x,m);
				}
				/* Whatever the bit, square the current power modulo
				 * the modulus.
				 */
				x = x.modMul(x,m);
			}
			return n;
		}
	}

	/* Elliptic curve point. */
	public class EcPoint
	{
		public uint[] x;
		public uint[] y;

		public EcPoint()
		{
			x = new uint[BaseField.FM];
			y = new uint[BaseField.FM];
		}

		public EcPoint( String x, String y )
		{
			this.x = BaseField.getElement(x);
			this.y = BaseField.getElement(y);
		}

		public EcPoint( byte[] x, byte[] y )
		{
			this.x = BaseField.getElement(x,x.Length);
			this.y = BaseField.getElement(y,y.Length);
		}

		public EcPoint( uint[] x, uint[] y ) : this()
		{
			update(x,y);
		}

		public void update( uint[] x, uint[] y )
		{
			// Copies BaseField.FM words, so the point never shares arrays with the caller.
			Array.Copy(x,this.x,BaseField.FM);
			Array.Copy(y,this.y,BaseField.FM);
		}

		public EcPoint newCopy()
		{
			EcPoint p = new EcPoint();

			p.update(x,y);
			return p;
		}

		public void Cleanup()
		{
			Array.Clear(x,0,BaseField.FM);
			Array.Clear(y,0,BaseField.FM);
		}

		public bool isInfinity()
		{
			// Infinity is represented as (0,0).
			return BaseField.IsEmpty(x) && BaseField.IsEmpty(y);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override bool Equals( object b )
		{
			if ( ! ( b is EcPoint ) ) {
				return false;
			}
			for ( int i = 0; i < BaseField.FM; ++i ) {
				if ( ((EcPoint)b).x[i] != x[i] ) {
					return false;
				}
			}
			for ( int i = 0; i < BaseField.FM; ++i ) {
				if ( ((EcPoint)b).y[i] != y[i] ) {
					return false;
				}
			}
			return true;
		}
	}

	/* Class of the implementation of elliptic curve algorithms for binary fields.
	 */
	public class Ecc4145
	{
		/* Field. */
		private BaseField Gf;

		/* Curve parameters. */
		private int EcA;	/* Alpha element */
		private uint[] EcB;	/* Beta element */
		private BigInt EcN;	/* Order of a base point */
		/* Private random */
		private RandomNumberGenerator Prng;

		/* Base point of the elliptic curve */
		internal EcPoint EcP;			/* Base point */
		public bool BpPresent;			/* flag BP: 1 - presented */
		public int SignSize;			/* length of the signature */
		public int BaseSize;			/* length of the base element */

		public Ecc4145()
		{
			// fm 0 and a zero EcN mark field and curve as unset; later methods test exactly these.
			Gf = new BaseField(0,0,0,0);
			EcB = Gf.getElementZERO();
			EcN = BigInt.ZERO;
		}

		public Ecc4145( RandomNumberGenerator rng ) : this()
		{
			// Without an rng, Sign and GeneratePrivateKey return null and IntIsPrime returns
			// false.
			Prng = rng;
		}

		/* Check that the point lies on the elliptic curve. */
		private bool PointOnCurve( EcPoint P )
		{
			uint[] t1, t2;

			// Field addition is XOR, so t1 collects both sides of the curve equation and is zero
			// only on the curve. A is 0 or 1, so Ax^2 is x^2 or nothing.
			t1 = Gf.getElement(P.x);

			t2 = Gf.getElement(P.x);
			/* t1 = x+y */
			Gf.Sum(t1,P.y);
			/* t1 = xy+y^2 */
			Gf.Mul(t1,P.y);
			/* t2 = x^2 */
			Gf.Square(t2);
			if ( EcA != 0 ) {
				/* t1 = t1+t2 */
				Gf.Sum(t1,t2);
			}
			/* t2 = x^3 */
			Gf.Mul(t2,P.x);
			/* t1 = t1+t2+b */
			Gf.Sum(t1,t2);
			Gf.Sum(t1,EcB);

			return Gf.IsZero(t1);
		}

		/* Generating an arbitrary large integer. */
		private BigInt IntGenRandom()
		{
			int l = (EcN.bitLength()-1+7)>>3;
			byte[] sk = new byte[l]; 
			byte[] s = new byte[l+1];

			Prng.GetBytes(sk);
			// Keeps bitLength(EcN)-1 bits so the result is below EcN. Example: a 163-bit EcN gives
			// l = 21 and mask 0xff >> (168-162) = 0x03. sk is read least significant byte first,
			// and s[0] stays zero. Zero can come out; callers retry.
			sk[l-1] &= (byte)( 0xff >> (l*8-(EcN.bitLength()-1)) );
			for ( int i = 0; i < l; ++i ) {
				s[i+1] = sk[l-1-i];
			}
			return new BigInt(s);
		}

		/* Determining of prime by Rabin-Miller algorithm. */
		private bool IntIsPrime( BigInt n )
		{
			BigInt m, gm, nm1;
			int k;

			// Even n, including 2, and a missing generator both give false.
			if ( !n.testBit(0) || Prng == null ) {
				return false;
			}
			nm1 = n.subtract(BigInt.ONE);
			m = nm1;
			/* We find exponent m = (n-1)/2^k. */
			for ( k = 0; m.testBit(0) == false; ++k ) {
				m = m.shiftRight(1);
			}
			for ( int i = 0; i < 50; ++i ) {
				/* Select 'd while 0 < 'd < (n-1)/2.
				 * In a loop, 'd must be equal to or greater than 2,
				 * if this condition is not met, we generate a next number
				 */
				do {
					// Witnesses come from IntGenRandom, which is sized by EcN rather than n; the
					// only call passes EcN.
					gm = IntGenRandom();
				} while ( gm.bitLength() < 2 );
				/* Evaluate 'd^u%n. */
				gm = gm.modPow(m,n);
				/* If gm is equal to 1 or n-1, we continue the cycle,
				 * if not, then perform a test.
				 */
				if ( ! gm.Equals(BigInt.ONE) && ! gm.Equals(nm1) ) {
					// Squares up to k-1 more times; reaching 1 before n-1 proves n composite.
					for ( int j = 1; j < k; ++j ) {
						gm = gm.modPow(BigInt.valueOf(2),n);
						/* If gm is equal to 1, then return an error,
						 * if gm is equal to n-1, then exit from the inner loop.
						 */
						if ( gm.Equals(BigInt.ONE) ) {
							return false;
						}
						if ( gm.Equals(nm1) ) {
							break;
						}
					}
					/* If gm is not equal to n-1,
					 * n is a composite number.
					 */
					if ( ! gm.Equals(nm1) ) {
						return false;
					}
				}
			}
			/* After 50 rounds, n is taken to be prime. */
			return true;
		}

		/* MOV control. */
		private bool VerifyMOV()
		{
			// bi_q is 2^fm reduced by EcN; the loop fails if its powers 1 to 32 reach 1.
			BigInt bi_q = BigInt.valueOf(2).modPow(BigInt.valueOf(Gf.fm),EcN);
			BigInt bi_b = BigInt.ONE;

			for ( int j = 0; j < 32; ++j ) {
				bi_b = bi_b.modMul(bi_q,EcN);
				if ( bi_b.Equals(BigInt.ONE) ) {
					return false;
				}
			}
			return true;
		}

		/* Convert the hash code to C (an element of the base field),
		 * keeping its leftmost bits.
		 */
		private uint[] CvHash2Base( byte[] hash )
		{
			uint[] t3;

			/* Convert a string of octets in a base field element. */
			t3 = Gf.getElement(hash);
			/* If C = 0, then we assign the C number 1. */
			if ( Gf.IsZero(t3) ) {
				t3 = Gf.getElementONE();
			}
			return t3;
		}

		private BigInt CvBase2Int( uint[] El )
		{
			byte[] t = new byte[(EcN.bitLength()-1+15)>>3];

			for ( int i = 0; i < t.Length-1; ++i ) {
				t[t.Length-1-i] = (byte)( El[i>>2] >> (i&3)*8 );
			}
			// Truncates rather than reduces: keeps the low bitLength(EcN)-1 bits of the element,
			// so the result is below EcN. Example: a 163-bit EcN gives t.Length 22, t[0] zero and
			// mask 0x03 on t[1].
			t[1] &= (byte)( 0xff >> (8*(t.Length-1)-(EcN.bitLength()-1)) );
			return new BigInt(t);
		}

		/* Convert Int-signature of type (r,s) to the string type r|s, length 2t. */
		private byte[] CvInts2Sign( BigInt r, BigInt s )
		{
			byte[] sign = new byte[SignSize];
			byte[] rb = r.toByteArray();
			byte[] sb = s.toByteArray();
			int l = SignSize >> 1;

			// Each half is little-endian: sign[0] is r's lowest byte, sign[l] is s's. Bytes beyond
			// l, such as toByteArray's leading zero, are dropped.
			for ( int i = 0; i < l; ++i ) {
				/* Octets number r. */
				if ( i < rb.Length ) {
					sign[i] = rb[rb.Length-1-i];
				}
				/* Octets number s. */
				if ( i < sb.Length ) {
					sign[i+l] = sb[sb.Length-1-i];
				}
			}
			return sign;
		}

		/* Convert a string type r|s length 2t signature of Int (r,s). */
		private BigInt[] CvSign2Ints( byte[] sign )
		{
			BigInt[] rs = new BigInt[2];
			byte[] n;
			int l;

			l = sign.Length >> 1;
			/* Numbers n must always be positive.
			 * Adding one zero byte for positive.
			 */
			n = new byte[l+1];
			for ( int i = 0; i < l; ++i ) {
				n[i+1] = sign[l-1-i];
			}
			rs[0] = new BigInt(n);
			// n[0] stays zero and every other byte is overwritten, so no byte of r is left in s.
			for ( int i = 0; i < l; ++i ) {
				n[i+1] = sign[l+l-1-i];
			}
			rs[1] = new BigInt(n);
			return rs;
		}

		/* Adding the X(P1), equal to x-coordinate Q among projective coordinates. */
		private void Madd( uint[] X, uint[] Z, uint[] X2, uint[] Z2, uint[] x0 )
		{
			uint[] t4;

			// With (X:Z) and (X2:Z2) whose difference has affine x x0, Z becomes (X*Z2+X2*Z)^2 and
			// X becomes x0*Z + X*Z2*X2*Z. X and Z are overwritten; X2, Z2 and x0 are only read.
			Gf.Mul(X,Z2);
			Gf.Mul(Z,X2);
			t4 = Gf.getElement(Z);
			Gf.Mul(t4,X);
			Gf.Sum(Z,X);
			Gf.Square(Z);
			Gf.copyElement(x0,X);
			Gf.Mul(X,Z);
			Gf.Sum(X,t4);
		}

		/* Doubling the X. */
		private void Mdbl( uint[] X, uint[] Z )
		{
			uint[] t1;

			// Computes X = X^4 + B*Z^4 and Z = X^2*Z^2. t1 keeps X^2*Z^2 because Z is still needed
			// for B*Z^4 before it is replaced.
			Gf.Square(X);
			Gf.Square(Z);
			t1 = Gf.getElement(X);
			Gf.Mul(t1,Z);
			Gf.Square(X);
			Gf.Square(Z);
			Gf.Mul(Z,EcB);
			Gf.Sum(X,Z);
			Gf.copyElement(t1,Z);
		}

		/* Returns the x-coordinate Q based on the x-coordinate kP of k, x-coordinate P1 and P coordinates.
		 * Z - z-coordinate of Q, if z = 0 Q = 0.
		 */
		private EcPoint Mxy( uint[] X1, uint[] Z1, uint[] X2, uint[] Z2,
			uint[] x, uint[] y )
		{
			uint[] t1, t2;

			// Recovers affine coordinates from the ladder pair. X1, Z1 and Z2 are overwritten; x
			// and y are only read, so the caller's point is unchanged.
			t1 = Gf.getElement(Z1);
			Gf.Mul(t1,Z2);
			Gf.Mul(Z1,x);
			Gf.Sum(Z1,X1);
			Gf.Mul(Z2,x);
			Gf.Mul(X1,Z2);
			Gf.Sum(Z2,X2);
			Gf.Mul(Z2,Z1);
			t2 = Gf.getElement(x);
			Gf.Square(t2);
			Gf.Sum(t2,y);
			Gf.Mul(t2,t1);
			Gf.Sum(t2,Z2);
			Gf.Mul(t1,x);
			Gf.Inverse(t1);
			Gf.Mul(t2,t1);
			Gf.Mul(X1,t1);
			Gf.copyElement(x,Z1);
			Gf.Sum(Z1,X1);
			Gf.Mul(Z1,t2);
			Gf.Sum(Z1,y);
			return new EcPoint(X1,Z1);
		}

		/* Multiplication of a point by a number.
		 * X, Z - point coordinates, k - number.
		 * fm - Number of bits in the number k.
		 * When performing multiplication operation Madd and Mdbl constantly
		 * perform addition and doubling, respectively. The results are stored
		 * in variables a, b, c and d.
		 * Depending on the value of the bit number step k to add point
		 * are either to the address p or to the point of doubling 2*(k*p).
		 * At every step, these points are updated.
		 */
		public EcPoint ScalarMul( BigInt k, EcPoint P1 )
		{
			uint[] a, b, c, d;

			a = Gf.getElementONE();
			b = Gf.getElementZERO();
			c = Gf.getElement(P1.x);
			d = Gf.getElementONE();
			// Montgomery ladder: (a:b) holds [j]P1 and (c:d) holds [j+1]P1 for the bits j of k
			// read so far, starting from infinity (Z = 0) and P1. Every bit costs one Madd and one
			// Mdbl whatever its value. Bits at or above Gf.fm are ignored, so k must be below
			// 2^fm.
			for ( int i = Gf.fm-1; i >= 0; --i ) {
				if ( k.testBit(i) ) {
					// Madd must run before Mdbl, since it needs the pair before doubling and uses
					// the fixed difference x(P1). Bit 1 gives ([2j+1]P1, [2j+2]P1); bit 0 gives
					// ([2j]P1, [2j+1]P1).
					Madd(a,b,c,d,P1.x);
					Mdbl(c,d);
				}
				else {
					Madd(c,d,a,b,P1.x);
					Mdbl(a,b);
				}
			}
			if ( Gf.IsZero(b) ) {
				return new EcPoint();
			}
			else if ( Gf.IsZero(d) ) {
				/* If z = 0, then W = (x, x + y). */
				EcPoint W = P1.newCopy();
				// A zero d means [k+1]P1 is infinity, so the result is the negative of P1.
				Gf.Sum(W.y,W.x);
				return W;
			}
			else {
				// Mxy inverts b*d*x, so it is reached only with b and d nonzero; P1.x must also be
				// nonzero.
				return Mxy(a,b,c,d,P1.x,P1.y);
			}
		}

		/* Doubling a point. */
		private void AfDbl( EcPoint P )
		{
			uint[] l1, l2;

			// Slope l1 = x + y/x; new x = l1^2+l1+A, new y = l1(x + new x) + new x + y. P.x must
			// be nonzero, as it is inverted. P changes in place.
			l1 = Gf.getElement(P.x);
			Gf.Inverse(l1);
			Gf.Mul(l1,P.y);
			Gf.Sum(l1,P.x);
			l2 = Gf.getElement(l1);
			Gf.Square(l2);
			Gf.Sum(l2,l1);
			Gf.SumShort(l2,EcA);
			Gf.Sum(P.x,l2);
			Gf.Mul(P.x,l1);
			Gf.Sum(P.x,l2);
			Gf.Sum(P.y,P.x);
			Gf.copyElement(l2,P.x);
		}

		/* Sum points P and Q. */
		public void AfSum( EcPoint P, EcPoint Q )
		{
			uint[] l1, l2;

			if ( P.isInfinity() ) {
				P.update(Q.x,Q.y);
			}
			else if ( !Q.isInfinity() ) {
				// Same x with a different y means Q = -P, so the sum is infinity, stored as (0,0).
				// P changes in place; Q is only read.
				if ( Gf.IsEqual(P.x,Q.x) ) {
					if ( Gf.IsEqual(P.y,Q.y) ) {
						AfDbl(P);
					}
					else {
						Gf.Clear(P.x);
						Gf.Clear(P.y);
					}
				}
				else {
					// Slope l2 = (y1+y2)/(x1+x2); l1 becomes the new x, l2^2+l2+x1+x2+A.
					l1 = Gf.getElement(P.x);
					Gf.Sum(l1,Q.x);
					Gf.Inverse(l1);
					l2 = Gf.getElement(P.y);
					Gf.Sum(l2,Q.y);
					Gf.Mul(l2,l1);
					Gf.copyElement(l2,l1);
					Gf.Square(l1);
					Gf.Sum(l1,l2);
					Gf.Sum(l1,P.x);
					Gf.Sum(l1,Q.x);
					Gf.SumShort(l1,EcA);
					Gf.Sum(P.x,l1);
					Gf.Mul(P.x,l2);
					Gf.Sum(P.x,l1);
					Gf.Sum(P.y,P.x);
					Gf.copyElement(l1,P.x);
				}
			}
		}

		/* Set base field. */
		public bool SetBaseField( int m, int k, int j, int l )
		{
			/* If j is equal to zero, then l are also equal to zero;
			 * If we use a field based on a trinomial (k = 0),
			 * then the j can not be zero.
			 */
			if ( ( j == 0 && l != 0 ) || ( j != 0 && l == 0 ) ) {
				return false;
			}
			if ( k == 0 && j != 0 ) {
				return false;
			}
			if ( ! BaseField.DegreeInTab(m,k==0) ) {
				return false;
			}
			if ( k < 0 || k >= m || j < 0 || j >= m || l < 0 || l >= m ) {
				return false;
			}
			// All checks run before Gf is replaced, so a rejected call keeps the old field. The
			// new field clears the curve order and base point. BaseSize is 21 for fm 163.
			Gf = new BaseField(m,k,j,l);
			EcN = BigInt.ZERO;
			BpPresent = false;
			SignSize = 0;
			BaseSize = (Gf.fm+7)>>3;
			return true;
		}

		public bool SetStdField( int m, bool onb )
		{
			if ( ! BaseField.DegreeInTab(m,onb) ) {
				return false;
			}
			Gf = new BaseField(m,onb);
			EcN = BigInt.ZERO;
			BpPresent = false;
			SignSize = 0;
			BaseSize = (Gf.fm+7)>>3;
			return true;
		}

		public int[] GetBaseField()
		{
			return Gf.GetMKJL();
		}

		public uint[] getElement( String aEl )
		{
			return BaseField.getElement(aEl);
		}
		public uint[] getElement( byte[] b )
		{
			return Gf.getElement(b);
		}
		public String ToString( uint[] El )
		{
			return Gf.ToString(El);
		}
		public String ToString( BigInt N )
		{
			return N.ToString();
		}

		public byte[] toByteArray( uint[] El )
		{
			return Gf.toByteArray(El);
		}
		public byte[] toByteArray( BigInt N )
		{
			return N.toByteArray();
		}

		public uint[] fromByteArrayEl( byte[] b )
		{
			return BaseField.getElement(b,b.Length);
		}
		public uint[] fromByteArrayLsbEl( byte[] b )
		{
			return BaseField.getElementLSB(b);
		}

		/* Set elliptic curve parameters of the type Y^2+XY=X^3+aX^2+B. */
		public bool SetCurve( int A, uint[] B, BigInt N )
		{
			if ( Gf.fm == 0 ) {
				/* Base field is not set. */
				return false;
			}
			if ( A != 0 && A != 1 ) {
				/* Non-binary element. */
				return false;
			}
			/* The element exceeds the field. */
			if ( ! Gf.OnField(B) ) {
				return false;
			}
			if ( Gf.IsZero(B) || ! N.testBit(0) ) {
				/* The B coefficient of the curve must not be zero,
				 * and the order of the base point must not be even.
				 */
				return false;
			}
			if ( N.signum() != 1 || N.bitLength() > Gf.fm ) {
				/* Declared field is too small for individual calculations. */
				return false;
			}
			EcA = A;
			EcB = Gf.getElement(B);
			EcN = N;
			// The base point may not lie on the new curve. SignSize is 42 for a 163-bit order.
			BpPresent = false;
			SignSize = (( EcN.bitLength()+7 )>> 3 )*2;
			return true;
		}

		/* Set the parameters of a standard elliptic curve. */
		public bool SetStdCurve( int m, bool onb )
		{
			if ( ! SetStdField(m,onb) ) {
				return false;
			}
			Object[] os = StdCurves.GetStandardCurve(m,onb);
			if ( os == null ) {
				return false;
			}
			return SetCurve((int)os[0],(uint[])os[1],(BigInt)os[2]);
		}

		public Object[] GetCurve()
		{
			Object[] os = new object[3];
			os[0] = EcA;
			os[1] = EcB.Clone();
			// EcB is cloned but EcN is shared; Cleanup on the returned value clears this
			// instance's order.
			os[2] = EcN;
			return os;
		}

		public bool SetBasePoint( EcPoint P )
		{
			if ( EcN.signum() == 0 ) {
				return false;
			}
			/* The element exceeds the field. */
			if ( ! Gf.OnField(P.x) || ! Gf.OnField(P.y) ) {
				return false;
			}
			if ( Gf.IsZero(P.x) ) {
				return false;
			}
			// Curve membership and order are only checked by VerifyParams with flag 4.
			EcP = P.newCopy();
			BpPresent = true;
			return true;
		}

		public bool SetStdBasePoint()
		{
			if ( EcN.signum() == 0 ) {
				return false;
			}
			EcP = StdCurves.GetStandardBasePoint(Gf.fm,Gf.isOnb());
			if ( EcP == null ) {
				return false;
			}
			BpPresent = true;
			return true;
		}

		public EcPoint GetBasePoint()
		{
			if ( ! BpPresent ) {
				return null;
			}
			return new EcPoint(EcP.x,EcP.y);
		}

		private static Byte[] namedCurveOid = { 6, 13, 42, 134, 36, 2, 1, 1, 1, 1, 3, 1 };
		private static int[] namedDgPb = { 163, 167, 173, 179, 191, 233, 257, 307, 367, 431 };
		private static int[] namedDgOnb = { 173, 179, 191, 233, 431 };

		/* Set the standard parameters by their identifier in the ASN.1 notation. */
		public bool SetStdParamsByEncodedOid( byte[] oid, int oidPos )
		{
			int i, m;
			bool onb;

			// Needs 15 bytes from oidPos: a 12-byte fixed prefix, byte 12 (2 picks namedDgOnb,
			// else namedDgPb), byte 13 equal to 2, and byte 14 as table index.
			if ( oid.Length < oidPos+15 ) {
				return false;
			}
			/* Check the minimum length of the labels and vendors. */
			if ( oid[oidPos+12] > 2 || oid[oidPos+13] != 2 ) {
				return false;
			}
			for ( i = 0; i < namedCurveOid.Length; ++i ) {
				if ( namedCurveOid[i] != oid[oidPos+i] ) {
					return false;
				}
			}
			onb = ( oid[oidPos+12] == 2 );
			if ( onb ) {
				if ( oid[oidPos+14] >= namedDgOnb.Length ) {
					return false;
				}
				m = namedDgOnb[oid[oidPos+14]];
			}
			else {
				if ( oid[oidPos+14] >= namedDgPb.Length ) {
					return false;
				}
				m = namedDgPb[oid[oidPos+14]];
			}
			if ( ! SetStdCurve(m,onb) ) {
				return false;
			}
			return SetStdBasePoint();
		}

		/* Generating the base point of a binary elliptic curve. */
		public EcPoint GenerateBasePoint()
		{
			uint[] x0, y0, t2, t3;
			int r;
			int cycle = 0;

			x0 = Gf.getElementZERO();
			y0 = Gf.getElementZERO();
			if ( EcN.signum() == 0 ) {
				/* Criteria: Elliptic curve is set by the order of base point. */
				return null;
			}
			for ( ; ; ) {
				++cycle;
				if ( cycle > 665 ) {
					/* To prevent infinite looping. */
					return null;
				}
				if ( ! Gf.GenRandom(Prng,x0) ) {
					return null;
				}
				t2 = Gf.getElement(x0);
				Gf.Square(t2);
				t3 = Gf.getElement(t2);
				/* t3 = x^3 */
				Gf.Mul(t3,x0);
				if ( EcA != 0 ) {
					/* t3 = t3+x^2 */
					Gf.Sum(t3,t2);
				}
				/* t3 = t3+b */
				Gf.Sum(t3,EcB);

				r = Gf.RootOfQuadraticEq(x0,t3,y0);
				// Otherwise no y was found for this x and a new x is drawn; after 665 tries null
				// is returned.
				if ( r != 0 ) {
					EcPoint P = new EcPoint(x0,y0);
					if ( VerifyPublicKey(P) ) {
						/* Leave the loop when:
						 * - the equation has a solution;
						 * - the base point lies on the curve.
						 */
						return P;
					}
				}
			}
		}

		/* Shrink to 2t-octet range string. */
		public uint[] ShrinkPoint( EcPoint P )
		{
			uint b;
			uint[] t3;

			t3 = Gf.getElementZERO();
			// A zero x or unset field compresses to the zero element, which ExpandPoint maps to
			// (0, sqrt(B)).
			if ( Gf.fm == 0 || Gf.IsZero(P.x) ) {
				return t3;
			}
			Gf.copyElement(P.x,t3);
			Gf.Inverse(t3);
			Gf.Mul(t3,P.y);
			b = Gf.Trace(t3);
			Gf.copyElement(P.x,t3);
			// The compressed form is x with its lowest bit replaced by Tr(y/x). ExpandPoint
			// rebuilds the real lowest bit from the condition Tr(x) = A, so only points meeting it
			// round-trip.
			t3[0] = ( t3[0] & 0xfffffffe ) | ( b );
			return t3;
		}

		/* Expand the 2t-octetal compressed representation of points. */
		public EcPoint ExpandPoint( uint[] sk )
		{
			EcPoint P = new EcPoint();
			uint[] t1, t2;
			uint PC;

			if ( EcN.signum() == 0 ) {
				/* Criteria: Elliptic curve is set by the order of base point. */
				return P;
			}
			if ( Gf.IsZero(sk) ) {
				Gf.copyElement(EcB,P.y);
				Gf.SquareRoot(P.y);
				return P;
			}
			Gf.copyElement(sk,P.x);
			PC = P.x[0] & 1;
			/* Reset least Significant bit. */
			P.x[0] &= 0xfffffffe;
			if ( Gf.Trace(P.x) != (uint)EcA ) {
				/* Set the low bit, so that the trace of x equals A. */
				P.x[0] |= 1;
			}
			// With z = y/x the curve equation becomes z^2 + z = x + A + B/x^2. t1 holds that right
			// side, and the root z is turned into y = z*x.
			t1 = Gf.getElement(P.x);
			t2 = Gf.getElementONE();
			Gf.Inverse(t1);
			Gf.Square(t1);
			Gf.Mul(t1,EcB);
			Gf.Sum(t1,P.x);
			Gf.SumShort(t1,EcA);
			Gf.RootOfQuadraticEq(t2,t1,P.y);
			// Roots come in pairs z and z+1; the other one is taken when the trace does not match
			// the stored bit PC.
			if ( Gf.Trace(P.y) != PC ) {
				Gf.SumShort(P.y,1);
			}
			Gf.Mul(P.y,P.x);
			return P;
		}

		/* Verification of the elliptic curve point criteria.
		 * Verification point satisfies the following criteria:
		 * - The coordinates of the point exceeds the field;
		 * - The coordinates of the point is equal to zero;
		 * - The point does not belong to the elliptic curve.
		 */
		public bool VerifyPublicKeyPartial( EcPoint Q )
		{
			/* Without the parameters of the binary elliptic curve, report
			 * failure. With them, start checking the public key.
			 */
			if ( EcN.signum() == 0 ) {
				return false;
			}
			if ( ! Gf.OnField(Q.x) || ! Gf.OnField(Q.y) ) {
				return false;
			}
			if ( Q.isInfinity() ) {
				return false;
			}
			/* Check that the point lies on the elliptic curve. */
			if ( ! PointOnCurve(Q) ) {
				return false;
			}
			return true;
		}

		/* Verification of the elliptic curve point criteria. 
		 * Verification point QA satisfies the following criteria:
		 * - The coordinates of the point exceeds the field;
		 * - The coordinates of the point is equal to zero;
		 * - The point does not belong to the elliptic curve.
		 * - [n]Q = O
		 */
		public bool VerifyPublicKey( EcPoint Q )
		{
			/* Without the parameters of the binary elliptic curve, report
			 * failure. With them, start checking the public key.
			 */
			if ( ! VerifyPublicKeyPartial(Q) ) {
				return false;
			}
			return ScalarMul(EcN,Q).isInfinity();
		}

		/* Verification of the curve parameters.
		 * The specified mode (flags):
		 * 1 - check the curve;
		 * 2 - check the order of a base point;
		 * 4 - check the base point;
		 * 7 - check everything.
		 */
		public bool VerifyParams( int flags )
		{
			BigInt bi;

			if ( ( flags & 1 ) != 0 ) {
				/* If specified as mode (flags) checks the use of the field.
				 */
				if ( Gf.fm == 0 ) {
					/* Field not specified - terminate the verification process. */
					return false;
				}
				/* Check the field for conformance with criteria. Field can
				 * satisfy one of three criteria:
				 * 1) field is based on normal basis;
				 * 2) field is based on a polynomial listed in the table;
				 * 3) field is based on a primitive polynomial.
				 */
				if ( ! Gf.isOnb() && ! Gf.PolyInTab() && ! Gf.PolyIsPrimitive() ) {
					return false;
				}
			}
			if ( ( flags & 2 ) != 0 ) {
				/* If specified as mode (flags) is checked the order of base point.
				 */
				if ( EcN.signum() == 0 ) {
					/* Order not set elliptic curve - terminate the verification process. */
					return false;
				}
				if ( ! IntIsPrime(EcN) ) {
					/* The order of a base point is not prime - the end of the verification. */
					return false;
				}
				if ( Gf.fm >= 316 ) {
					/* If the base field has at least 316 bits and the order
					 * of the base point is not longer than M/2 + 3 bits,
					 * the order must not be less than the bound derived from
					 * A = "5A827999FCEF32422CBEC4D9BAA55F4F8EB7B05D449DD426768BD642C199CC8B".
					 */
					if ( EcN.bitLength() <= (( Gf.fm >> 1 ) + 3) ) {
						bi = new BigInt("5A827999FCEF32422CBEC4D9BAA55F4F8EB7B05D449DD426768BD642C199CC8B",16);
						// Minus binds tighter than >>, so the shift is (509-fm)>>1, e.g. 71 for fm
						// 367.
						bi = bi.shiftRight(509-Gf.fm >> 1).adds(BigInt.ONE).multiply(BigInt.valueOf(4));
						if ( EcN.compareTo(bi) < 0 ) {
							return false;
						}
					}
				}
				else {
					/* Otherwise the order of the base point must be longer
					 * than 160 bits.
					 */
					if ( EcN.bitLength() <= 160 ) {
						return false;
					}
				}
				/* If these criteria are met, check the MOV condition. Condition
				 * means that the divisor n = ord(P) must not divide q^B-1 for the first
				 * B < B0, where B0 is not "very large".
				 */
				if ( ! VerifyMOV() ) {
					return false;
				}
			}
			if ( ( flags & 4 ) != 0 ) {
				/* If specified as mode (flags) is checked the base point.
				 */
				if ( ! BpPresent ) {
					return false;
				}
				if ( ! VerifyPublicKey(EcP) ) {
					return false;
				}
			}
			return true;
		}

		/* Generation of a private key. */
		public BigInt GeneratePrivateKey()
		{
			BigInt d;

			if ( ! BpPresent || Prng == null ) {
				return null;
			}
			do {
				d = IntGenRandom();
			} while ( d.signum() == 0 );
			return d;
		}

		/* Calculating public key. */
		public EcPoint CalcPublicKey( BigInt d )
		{
			EcPoint Q;

			if ( ! BpPresent ) {
				return null;
			}
			Q = ScalarMul(d,EcP);
			// Replacing y by x+y negates the point, so the public key is Q = -[d]P. Check then
			// computes [s]P+[r]Q = [s-rd]P = [k]P, which is why Sign forms s as r*d+k.
			Gf.Sum(Q.y,Q.x);
			return Q;
		}

		/* Creation of a digital signature. */
		public byte[] Sign( BigInt d, byte[] hash )
		{
			BigInt k, r, s;
			EcPoint T;
			uint[] l;

			if ( ! BpPresent || Prng == null ) {
				return null;
			}
			for ( ; ; ) {
				k = IntGenRandom();
				/* T = [k]P = (x1, y1). */
				T = ScalarMul(k,EcP);
				// A zero k makes T infinity with zero x, so this retry covers that case too.
				if ( Gf.IsZero(T.x) ) {
					continue;
				}
				l = CvHash2Base(hash);
				/* c = h*x. */
				Gf.Mul(l,T.x);
				/* r = c mod n. */
				r = CvBase2Int(l);
				if ( r.signum() == 0 ) {
					continue;
				}
				/* s = (r*d+k) mod n. */
				s = r.modMul(d,EcN).modAdd(k,EcN);
				if ( s.signum() != 0 ) {
					break;
				}
			}
			/* Cleanup private data. */
			k = null;
			return CvInts2Sign(r,s);
		}

		/* Signature verification.
		 * Returns true if the signature is valid.
		 */
		public bool Check( EcPoint Q, byte[] hash, byte[] sign )
		{
			BigInt[] rs;
			EcPoint P;
			uint[] l;

			if ( ! BpPresent || ( sign.Length & 1 ) != 0 ) {
				return false;
			}
			rs = CvSign2Ints(sign);
			l = CvHash2Base(hash);
			if ( rs[0].signum() == 0 || rs[1].signum() == 0 ) {
				return false;
			}
			if ( rs[0].compareTo(EcN) >= 0 || rs[1].compareTo(EcN) >= 0 ) {
				return false;
			}
			P = ScalarMul(rs[1],EcP);
			AfSum(P,ScalarMul(rs[0],Q));
			Gf.Mul(l,P.x);
			// If [s]P+[r]Q is infinity, P.x is zero, l becomes zero and truncates to zero, which
			// never equals the nonzero r.
			return ( rs[0].compareTo(CvBase2Int(l)) == 0 );
		}
	}
}
