//
//  The Alphanum Algorithm is an improved sorting algorithm for strings
//  containing numbers.  Instead of sorting numbers in ASCII order like
//  a standard sort, this algorithm sorts numbers in numeric order.
//

using System;
using System.Text;
using System.Collections;

namespace AlphanumComparator
{
	// Implement IComparer interface for our ArrayList
	public class AlphanumComparator:IComparer
	{		
		private enum ChunkType {Alphanumeric, Numeric};
		
		
		private bool InChunk( char ch, char otherCh )
		{
			ChunkType type = ChunkType.Alphanumeric;
			if(  char.IsDigit( otherCh ) )
				type = ChunkType.Numeric;
			if ( ( type == ChunkType.Alphanumeric && char.IsDigit( ch ) )
				|| ( type == ChunkType.Numeric && !char.IsDigit( ch ) ) )
			{
				return false;
			}
			return true;
		}

		// Implement IComparer interface for our ArrayList
		public int Compare(object x,object y) {
		
			String s1 = x as string;
			String s2 = y as string;
			if ( s1 == null || s2 == null )
			{
				return 0;
			}
			
			int thisMarker = 0;
			int thatMarker = 0;
		
			while ( ( thisMarker < s1.Length ) || ( thatMarker < s2.Length ) ) 
			{
				if ( thisMarker >= s1.Length )
				{
					return -1;
				}
				else if ( thatMarker >= s2.Length )
				{
					return 1;
				}
				char thisCh = s1[thisMarker];
				char thatCh = s2[thatMarker];
			
				StringBuilder thisChunk = new StringBuilder();
				StringBuilder thatChunk = new StringBuilder();
			
				while ( ( thisMarker < s1.Length ) && ( thisChunk.Length == 0 || InChunk( thisCh, thisChunk[0] ) ) ) 
				{
					thisChunk.Append( thisCh );
					thisMarker++;
	
					if ( thisMarker < s1.Length ) 
					{
						thisCh = s1[thisMarker];
					}
				}
			
				while ( ( thatMarker < s2.Length ) && ( thatChunk.Length == 0 || InChunk( thatCh, thatChunk[0] ) ) ) 
				{
					thatChunk.Append( thatCh );
					thatMarker++;
	
					if ( thatMarker < s2.Length ) 
					{
						thatCh = s2[thatMarker];
					}
				}
			
				// If both chunks contain numeric characters, sort them numerically
				int result = 0;
				if ( Char.IsDigit( thisChunk[0] ) && Char.IsDigit( thatChunk[0] ) ) 
				{
					// Digit runs of any length or script: without leading zeros, the shorter run is
					// the smaller number, and runs of one length compare digit by digit
					string thisNumericChunk = thisChunk.ToString().TrimStart( '0' );
					string thatNumericChunk = thatChunk.ToString().TrimStart( '0' );
					result = thisNumericChunk.Length.CompareTo( thatNumericChunk.Length );

					for ( int i = 0; result == 0 && i < thisNumericChunk.Length; i++ )
					{
						result = char.GetNumericValue( thisNumericChunk[i] ).CompareTo( char.GetNumericValue( thatNumericChunk[i] ) );
					}
				} 
				else 
				{
					result = thisChunk.ToString().CompareTo( thatChunk.ToString() );
				}
			
				if ( result != 0 ) 
				{
					return result;
				}
			}
		
			return 0;
		}
	}
}
