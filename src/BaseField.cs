using System;
using System.Security.Cryptography;

namespace IxdeVio
{
	/*
	 * Class implements arithmetic of the binary field GF(2^m) in polynomial
	 * basis (PB) or in optimal normal basis of type II (ONB).
	 * An element is uint[16], word 0 least significant.
	 * PB: bit i is the coefficient of t^i, reduced by t^m+t^k(+t^j+t^l)+1.
	 * ONB: bit i is the coefficient of beta^(2^(m-1-i)), beta = g+g^-1,
	 * g a primitive p-th root of unity, p = 2m+1.
	 */
	public class BaseField
	{
		/* The number of 32-bit values of an element. */
		internal const int FM = 16;

		/* Degree of the field, 0 - field is not set. */
		public int fm;
		/* Polynomial t^m+t^k+t^j+t^l+1, k = 0 - optimal normal basis. */
		private int fk, fj, fl;
		/* ONB: p = 2m+1 and the index e of the bit i, beta^(2^(m-1-i)) = g^e+g^-e. */
		private int P;
		private int[] Idx;

		/* Standard polynomials m, k, j, l and degrees of optimal normal basis. */
		private static int[] PbTab = { 163,7,6,3, 167,6,0,0, 173,10,2,1, 179,4,2,1, 191,9,0,0,
			233,9,4,1, 257,12,0,0, 307,8,4,2, 367,21,0,0, 431,5,3,1 };
		private static int[] OnbTab = { 173, 179, 191, 233, 431 };

		public BaseField( int m, int k, int j, int l )
		{
			fm = m;
			fk = k;
			fj = j;
			fl = l;
			if ( m != 0 && k == 0 ) {
				/* Index of beta^(2^s) is 2^s mod p, folded into 1..m. */
				P = 2*m+1;
				Idx = new int[m];
				// e runs through 2^s mod p; for m=3, p=7, e = 1, 2, 4 gives Idx = {3, 2, 1}.
				for ( int s = 0, e = 1; s < m; ++s, e = e*2%P ) {
					// g^e+g^-e equals g^(p-e)+g^-(p-e), so indices above m are folded into 1..m.
					Idx[m-1-s] = ( e > m ) ? P-e : e;
				}
			}
		}

		/* Standard field of degree m. */
		public BaseField( int m, bool onb ) : this(onb ? new int[] { m, 0, 0, 0 } : TabPoly(m))
		{
		}

		/// <summary>
		/// A degree missing from PbTab gives null here and the indexing throws; DegreeInTab tells
		/// beforehand.
		/// </summary>
		private BaseField( int[] mkjl ) : this(mkjl[0],mkjl[1],mkjl[2],mkjl[3])
		{
		}

		/* Returns { m, k, j, l } of the standard polynomial of degree m or null. */
		private static int[] TabPoly( int m )
		{
			for ( int i = 0; i < PbTab.Length; i += 4 ) {
				if ( PbTab[i] == m ) {
					return new int[] { m, PbTab[i+1], PbTab[i+2], PbTab[i+3] };
				}
			}
			return null;
		}

		public static bool DegreeInTab( int m, bool onb )
		{
			if ( onb ) {
				return Array.IndexOf(OnbTab,m) >= 0;
			}
			return TabPoly(m) != null;
		}

		public bool isOnb()
		{
			return fk == 0;
		}

		public int[] GetMKJL()
		{
			return new int[] { fm, fk, fj, fl };
		}

		public bool PolyInTab()
		{
			int[] t = TabPoly(fm);
			return ! isOnb() && t != null && t[1] == fk && t[2] == fj && t[3] == fl;
		}

		/* With m prime the polynomial is irreducible if t^(2^m) = t mod f(t). */
		public bool PolyIsPrimitive()
		{
			uint[] a = getElementZERO();
			uint[] t = getElementZERO();

			if ( isOnb() ) {
				return false;
			}
			a[0] = t[0] = 2;
			for ( int i = 0; i < fm; ++i ) {
				Square(a);
			}
			return IsEqual(a,t);
		}

		/* Hex notation, most significant digit first. */
		public static uint[] getElement( String s )
		{
			uint[] a = new uint[FM];

			// Digits are read from the end; beyond 128 digits only the low ones count, and bits
			// above fm are not cleared.
			for ( int i = 0, j = s.Length-1; j >= 0 && i < FM*8; ++i, --j ) {
				a[i>>3] |= Convert.ToUInt32(s.Substring(j,1),16) << (i&7)*4;
			}
			return a;
		}

		/* len bytes, b[0] most significant. */
		public static uint[] getElement( byte[] b, int len )
		{
			uint[] a = new uint[FM];

			for ( int i = 0; i < len && i < FM*4; ++i ) {
				a[i>>2] |= (uint)b[len-1-i] << (i&3)*8;
			}
			return a;
		}

		/* b[0] least significant. */
		public static uint[] getElementLSB( byte[] b )
		{
			uint[] a = new uint[FM];

			for ( int i = 0; i < b.Length && i < FM*4; ++i ) {
				a[i>>2] |= (uint)b[i] << (i&3)*8;
			}
			return a;
		}

		/* Big-endian bytes, only the low fm bits are kept. */
		public uint[] getElement( byte[] b )
		{
			uint[] a = getElement(b,b.Length);
			Mask(a);
			return a;
		}

		public uint[] getElement( uint[] a )
		{
			uint[] c = new uint[FM];
			Array.Copy(a,c,FM);
			return c;
		}

		public uint[] getElementZERO()
		{
			return new uint[FM];
		}

		public uint[] getElementONE()
		{
			uint[] a = getElementZERO();

			if ( isOnb() ) {
				/* Unit of normal basis is the sum of all basis elements. */
				for ( int i = 0; i < FM; ++i ) {
					// The roots g^1..g^(p-1) sum to 1 and pair as g^e+g^-e, so 1 is the sum of all
					// m basis elements.
					a[i] = 0xffffffff;
				}
				Mask(a);
			}
			else {
				a[0] = 1;
			}
			return a;
		}

		/* Clears the bits at and above fm. */
		private void Mask( uint[] a )
		{
			for ( int i = 0; i < FM; ++i ) {
				if ( 32*i >= fm ) {
					a[i] = 0;
				}
				else if ( 32*i+32 > fm ) {
					// Here fm&31 is 1..31; for m=163 word 5 keeps 3 bits and words 6 and up are
					// cleared.
					a[i] &= ( 1u << (fm&31) )-1;
				}
			}
		}

		public static bool IsEmpty( uint[] a )
		{
			for ( int i = 0; i < FM; ++i ) {
				if ( a[i] != 0 ) {
					return false;
				}
			}
			return true;
		}

		public bool IsZero( uint[] a )
		{
			return IsEmpty(a);
		}

		public bool IsEqual( uint[] a, uint[] b )
		{
			for ( int i = 0; i < FM; ++i ) {
				if ( a[i] != b[i] ) {
					return false;
				}
			}
			return true;
		}

		public bool OnField( uint[] a )
		{
			uint[] c = getElement(a);
			Mask(c);
			return IsEqual(a,c);
		}

		public void Clear( uint[] a )
		{
			Array.Clear(a,0,FM);
		}

		public void copyElement( uint[] src, uint[] dst )
		{
			Array.Copy(src,dst,FM);
		}

		public String ToString( uint[] a )
		{
			string t = "0123456789ABCDEF";
			string s = "";
			uint c;

			for ( int i = FM*8-1; i >= 0; --i ) {
				c = a[i/8] >> (i%8)*4 & 0xf;
				if ( c != 0 || s != "" || i == 0 ) {
					s += t[(int)c];
				}
			}
			return s;
		}

		/* Big-endian, (fm+7)/8 bytes. */
		public byte[] toByteArray( uint[] a )
		{
			int l = (fm+7)>>3;
			byte[] b = new byte[l];

			for ( int i = 0; i < l; ++i ) {
				b[l-1-i] = (byte)( a[i>>2] >> (i&3)*8 );
			}
			return b;
		}

		/* a = a+b. */
		public void Sum( uint[] a, uint[] b )
		{
			for ( int i = 0; i < FM; ++i ) {
				a[i] ^= b[i];
			}
		}

		/* a = a+v*1, v is 0 or 1. */
		public void SumShort( uint[] a, int v )
		{
			if ( ( v & 1 ) != 0 ) {
				Sum(a,getElementONE());
			}
		}

		/* a = a*b. */
		public void Mul( uint[] a, uint[] b )
		{
			if ( isOnb() ) {
				MulOnb(a,b);
				return;
			}
			// Factors must have no bits at or above fm, as only n words of each are read. a and b
			// may be one array, since a is written only by Reduce.
			int n = (fm+31)>>5;
			uint[] c = new uint[2*FM+1];
			// The spare word takes the bits shifted out of word n-1 as s becomes b*t^k.
			uint[] s = new uint[FM+1];

			/* Comb method: c = SUM a[i]_k * (b*t^k) * t^(32i). */
			Array.Copy(b,s,n);
			for ( int k = 0; k < 32; ++k ) {
				for ( int i = 0; i < n; ++i ) {
					if ( ( a[i] >> k & 1 ) != 0 ) {
						for ( int j = 0; j <= n; ++j ) {
							c[i+j] ^= s[j];
						}
					}
				}
				for ( int j = n; j > 0; --j ) {
					s[j] = s[j] << 1 | s[j-1] >> 31;
				}
				s[0] <<= 1;
			}
			Reduce(c,a);
		}

		/* ONB product: both factors in the index order e = 1..m, the full p-bit
		 * image of b (bits e and p-e) rotated by +a and -a for each index a of a.
		 * d holds the image twice, so that a rotation is a window of d.
		 */
		private void MulOnb( uint[] a, uint[] b )
		{
			// For m=173: p=347, d has 24 words, covering bit 2p-1 and the extra word XorWindow
			// reads past a window; r has 6, covering index m.
			uint[] d = new uint[(2*P>>5)+3];
			uint[] r = new uint[(fm+32)>>5];

			for ( int i = 0; i < fm; ++i ) {
				if ( ( b[i>>5] >> (i&31) & 1 ) != 0 ) {
					int e = Idx[i];
					d[e>>5] ^= 1u << (e&31);
					d[(P-e)>>5] ^= 1u << ((P-e)&31);
					d[(P+e)>>5] ^= 1u << ((P+e)&31);
					d[(2*P-e)>>5] ^= 1u << ((2*P-e)&31);
				}
			}
			for ( int i = 0; i < fm; ++i ) {
				if ( ( a[i>>5] >> (i&31) & 1 ) != 0 ) {
					// The window at p-a gives bit x from bit x-a mod p, the product by g^a; the
					// window at a gives g^-a.
					XorWindow(r,d,P-Idx[i]);
					XorWindow(r,d,Idx[i]);
				}
			}
			// Both factors are read before a is cleared, so a and b may be one array.
			Clear(a);
			for ( int i = 0; i < fm; ++i ) {
				int e = Idx[i];
				a[i>>5] |= ( r[e>>5] >> (e&31) & 1 ) << (i&31);
			}
		}

		/* r ^= bits of d starting from the bit ofs. */
		private static void XorWindow( uint[] r, uint[] d, int ofs )
		{
			for ( int w = 0; w < r.Length; ++w, ofs += 32 ) {
				r[w] ^= (uint)( ( (ulong)d[(ofs>>5)+1] << 32 | d[ofs>>5] ) >> (ofs&31) );
			}
		}

		/* a = a^2. */
		public void Square( uint[] a )
		{
			if ( isOnb() ) {
				/* Cyclic right shift of m bits. */
				uint b0 = a[0] & 1;
				for ( int i = 0; i < FM-1; ++i ) {
					a[i] = a[i] >> 1 | a[i+1] << 31;
				}
				a[FM-1] >>= 1;
				a[(fm-1)>>5] |= b0 << ((fm-1)&31);
				return;
			}
			// Squaring in GF(2)[t] has no cross terms, so a^2 is a with bit i moved to bit 2i,
			// then reduced.
			uint[] c = new uint[2*FM];

			/* Spread the bits: bit i goes to bit 2i. */
			for ( int i = 0; i < FM; ++i ) {
				ulong x = a[i];
				x = ( x | x << 16 ) & 0x0000FFFF0000FFFFUL;
				x = ( x | x << 8 ) & 0x00FF00FF00FF00FFUL;
				x = ( x | x << 4 ) & 0x0F0F0F0F0F0F0F0FUL;
				x = ( x | x << 2 ) & 0x3333333333333333UL;
				x = ( x | x << 1 ) & 0x5555555555555555UL;
				c[2*i] = (uint)x;
				c[2*i+1] = (uint)( x >> 32 );
			}
			Reduce(c,a);
		}

		/* a = c mod f(t): each word above t^m is folded down by t^m = t^k+t^j+t^l+1. */
		private void Reduce( uint[] c, uint[] a )
		{
			int top = fm>>5;
			uint w;

			for ( int i = c.Length-1; i >= top; --i ) {
				int sh = ( i == top ) ? fm&31 : 0;
				// A loop, because with k > m-32 a fold can put bits back at or above t^m in the
				// same word.
				while ( ( w = c[i] >> sh ) != 0 ) {
					int pos = 32*i+sh-fm;
					c[i] ^= w << sh;
					XorAt(c,w,pos);
					XorAt(c,w,pos+fk);
					if ( fj != 0 ) {
						XorAt(c,w,pos+fj);
						XorAt(c,w,pos+fl);
					}
				}
			}
			Array.Copy(c,a,FM);
		}

		/* c ^= w*2^pos. */
		private static void XorAt( uint[] c, uint w, int pos )
		{
			c[pos>>5] ^= w << (pos&31);
			// C# takes uint shift counts mod 32, so w >> 32 would give w, not 0.
			if ( ( pos & 31 ) != 0 ) {
				c[(pos>>5)+1] ^= w >> 32-(pos&31);
			}
		}

		/* a = a^-1 = a^(2^m-2) = PRODUCT[1..m-1] a^(2^i). */
		public void Inverse( uint[] a )
		{
			// 2^m-2 = 2+4+...+2^(m-1); for m=3, a^6 = a^2*a^4. Zero gives zero.
			uint[] t = getElement(a);
			uint[] r = getElementONE();

			for ( int i = 1; i < fm; ++i ) {
				Square(t);
				Mul(r,t);
			}
			copyElement(r,a);
		}

		/* a = a^(1/2) = a^(2^(m-1)). */
		public void SquareRoot( uint[] a )
		{
			for ( int i = 1; i < fm; ++i ) {
				Square(a);
			}
		}

		/* Tr(a) = SUM[0..m-1] a^(2^i). */
		public uint Trace( uint[] a )
		{
			uint[] t = getElement(a);
			uint[] s = getElement(a);

			for ( int i = 1; i < fm; ++i ) {
				Square(t);
				Sum(s,t);
			}
			// The trace is 0 or the unit, which is all ones in ONB, so a zero test serves both
			// bases.
			return IsZero(s) ? 0u : 1u;
		}

		/* HalfTrace(a) = SUM[0..(m-1)/2] a^(4^i), m is odd. */
		private uint[] HalfTrace( uint[] a )
		{
			uint[] t = getElement(a);
			uint[] s = getElement(a);

			// For odd m, x = HalfTrace(a) gives x^2+x = a+Tr(a); for m=163 the loop makes 162
			// squarings.
			for ( int i = 1; i <= (fm-1)/2; ++i ) {
				Square(t);
				Square(t);
				Sum(s,t);
			}
			return s;
		}

		/* Solves z^2+u*z = w, returns the number of roots. */
		public int RootOfQuadraticEq( uint[] u, uint[] w, uint[] z )
		{
			if ( IsZero(u) ) {
				copyElement(w,z);
				SquareRoot(z);
				return 1;
			}
			// Roots 0 and u; 0 is returned.
			if ( IsZero(w) ) {
				Clear(z);
				return 2;
			}
			/* z = u*x, x^2+x = v = w*u^-2. */
			uint[] v = getElement(u);
			Inverse(v);
			Square(v);
			Mul(v,w);
			if ( Trace(v) != 0 ) {
				return 0;
			}
			v = HalfTrace(v);
			// The other root is z+u.
			Mul(v,u);
			copyElement(v,z);
			return 2;
		}

		/* x gets fm random bits. */
		public bool GenRandom( RandomNumberGenerator rng, uint[] x )
		{
			if ( rng == null ) {
				return false;
			}
			// For m=163, 21 bytes are read least significant first and the mask drops the top 5
			// bits. Zero can result.
			byte[] b = new byte[(fm+7)>>3];
			rng.GetBytes(b);
			uint[] t = getElementLSB(b);
			Mask(t);
			copyElement(t,x);
			return true;
		}
	}
}
