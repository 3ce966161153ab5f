/*
 * Holds up to 100 color stops, each a position byte plus a color, and renders them as a chain of
 * two-color bands through Draw.DrawGradation2. Add appends stops in call order. SetType stores a
 * packed value: bits 0xE0 choose the direction, and bits 0x300000 choose how stop positions are
 * mapped. Draw then turns each consecutive stop pair into one or two DrawGradation2 calls, passing
 * a direction code of 1 to 5 or 9. Stops and type must be set before Draw, because Draw reads only
 * the first itemCount entries of the arrays.
 */
using System;
using JalvoRia.ExcelCreator;
using System.Drawing;

namespace JalvoRia.ExcelCreator.Xls
{
	public class Gradation
	{
		/// <summary>
		/// Count of stored stops, which is also the index the next Add writes to.
		/// </summary>
		private int itemCount;
		/// <summary>
		/// Packed value from SetType. Draw reads only the bits under masks 0xE0 and 0x300000, so
		/// other bits have no effect.
		/// </summary>
		private int gradationType;
		/// <summary>
		/// Stop positions, read by Draw on a 0–100 scale, as its 100 - per and 50 ± per / 2
		/// mappings show. Entry i pairs with colorArray[i].
		/// </summary>
		private Byte[] perArray;
		private Color[] colorArray;
		public Gradation()
		{
			itemCount = 0;
			gradationType = 0;

			perArray = new Byte[100];
			colorArray = new Color[100];
		}
		/// <summary>
		/// Add does no bound check, so the 100-element arrays cap the number of stops. Positions
		/// are stored in the order given and are not sorted.
		/// </summary>
		public void Add( Byte per, Color color )
		{
			perArray[itemCount] = per;
			colorArray[itemCount] = color;
			itemCount++;
		}
		public void SetType( int type )
		{
			gradationType = type;
		}
		/// <summary>
		/// Each loop starts at j = 1 and pairs stop j-1 with stop j. With fewer than two stops
		/// nothing is drawn. A direction or variant value that matches no case also draws nothing.
		/// </summary>
		public void Draw( Draw draw, Rectangle rc, Point[] pt  )
		{
			int j;
			
			GradationType shading = (GradationType)(gradationType & 0xE0 );

			switch ( shading )
			{
				case GradationType.Horizontal:
					// The variant decides how each pair's positions are remapped before
					// DrawGradation2 paints the band between them.
					switch( (GradationType)(gradationType & 0x300000 ) )
					{
						case GradationType.UpperleftCorner:
							for( j = 1; j < itemCount; j ++ )
								draw.DrawGradation2( rc , pt , 1 , perArray[j - 1] , perArray[j] , colorArray[j - 1] , colorArray[j] );
							break;
						// Mirrors the stops across the range. For example, stops (0, red) and (30,
						// blue) give one band from 70 to 100 that runs blue to red. The colors are
						// swapped so each color stays with its mirrored position.
						case GradationType.BottomRightCorner:
							for( j = 1; j < itemCount; j ++ )
								draw.DrawGradation2( rc , pt , 1 , 100 - perArray[j] , 100 - perArray[j - 1] , colorArray[j] , colorArray[j - 1] );
							break;
						// Squeezes the stops into half the range and draws them twice, mirrored
						// about 50. Stops 0 and 100 give a band from 50 to 100 and a band from 0
						// to 50, so the first color sits at the center. Integer division
						// truncates, so position 25 maps to 62 and 38.
						case GradationType.Middle:
							for( j = 1; j < itemCount; j ++ )
								draw.DrawGradation2( rc , pt , 1 , 50 + ( perArray[j - 1] / 2 ) , 50 + ( perArray[j] / 2 ) , colorArray[j - 1] , colorArray[j] );
							for( j = 1; j < itemCount; j ++ )
								draw.DrawGradation2( rc , pt , 1 , 50 - ( perArray[j] / 2 ) , 50 - ( perArray[j - 1] / 2 ), colorArray[j] , colorArray[j - 1] );
							break;
						// Same halving as Middle, but anchored at the ends. Position p maps to 100
						// - p/2 and to p/2, so the first color sits at both outer ends.
						case GradationType.Edge:
							for( j = 1; j < itemCount; j ++ )
								draw.DrawGradation2( rc , pt , 1 , 100 - ( perArray[j] / 2 ) , 100 - ( perArray[j - 1] / 2 ) , colorArray[j] , colorArray[j - 1] );
							for( j = 1; j < itemCount; j ++ )
								draw.DrawGradation2( rc , pt , 1 , perArray[j - 1] / 2 , perArray[j] / 2 , colorArray[j - 1] , colorArray[j] );
							break;
					}
					break;
				case GradationType.Vertical:
					switch( (GradationType)(gradationType & 0x300000 ) )
					{
						case GradationType.UpperleftCorner:
							for( j = 1; j < itemCount; j ++ )
								draw.DrawGradation2( rc , pt , 2 , perArray[j - 1] , perArray[j] , colorArray[j - 1] , colorArray[j] );
							break;
						case GradationType.BottomRightCorner:
							for( j = 1; j < itemCount; j ++ )
								draw.DrawGradation2( rc , pt , 2 , 100 - perArray[j] , 100 - perArray[j - 1] , colorArray[j] , colorArray[j - 1] );
							break;
						// In this direction, Middle uses the end-anchored mapping that Horizontal
						// uses for Edge, and Edge below uses the 50-centered one.
						case GradationType.Middle:
							for( j = 1; j < itemCount; j ++ )
								draw.DrawGradation2( rc , pt , 2 , 100 - ( perArray[j] / 2 ), 100 - ( perArray[j - 1] / 2 ) , colorArray[j] , colorArray[j - 1] );
							for( j = 1; j < itemCount; j ++ )
								draw.DrawGradation2( rc , pt , 2 , perArray[j - 1] / 2 , perArray[j] / 2 , colorArray[j - 1] , colorArray[j] );
							break;
						case GradationType.Edge:
							for( j = 1; j < itemCount; j ++ )
								draw.DrawGradation2( rc , pt , 2 , 50 + ( perArray[j - 1] / 2 ) , 50 + ( perArray[j] / 2 ) , colorArray[j - 1] , colorArray[j] );
							for( j = 1; j < itemCount; j ++ )
								draw.DrawGradation2( rc , pt , 2 , 50 - ( perArray[j] / 2 ) , 50 - ( perArray[j - 1] / 2 ), colorArray[j] , colorArray[j - 1] );
							break;
					}
					break;
				case GradationType.NorthEast:
					switch( (GradationType)(gradationType & 0x300000 ) )
					{
						case GradationType.UpperleftCorner:
							for( j = 1; j < itemCount; j ++ )
								draw.DrawGradation2( rc , pt , 3 , perArray[j - 1] , perArray[j] , colorArray[j - 1] , colorArray[j] );
							break;
						case GradationType.BottomRightCorner:
							for( j = 1; j < itemCount; j ++ )
								draw.DrawGradation2( rc , pt , 3 , 100 - perArray[j] , 100 - perArray[j - 1] , colorArray[j] , colorArray[j - 1] );
							break;
						case GradationType.Middle:
							for( j = 1; j < itemCount; j ++ )
								draw.DrawGradation2( rc , pt , 3 , 100 - ( perArray[j] / 2 ), 100 - ( perArray[j - 1] / 2 ) , colorArray[j] , colorArray[j - 1] );
							for( j = 1; j < itemCount; j ++ )
								draw.DrawGradation2( rc , pt , 3 , perArray[j - 1] / 2 , perArray[j] / 2 , colorArray[j - 1] , colorArray[j] );
							break;
						case GradationType.Edge:
							for( j = 1; j < itemCount; j ++ )
								draw.DrawGradation2( rc , pt , 3 , 50 + ( perArray[j - 1] / 2 ) , 50 + ( perArray[j] / 2 ) , colorArray[j - 1] , colorArray[j] );
							for( j = 1; j < itemCount; j ++ )
								draw.DrawGradation2( rc , pt , 3 , 50 - ( perArray[j] / 2 ) , 50 - ( perArray[j - 1] / 2 ), colorArray[j] , colorArray[j - 1] );
							break;
					}
					break;
				case GradationType.NorthWest:
					switch( (GradationType)(gradationType & 0x300000 ) )
					{
						case GradationType.UpperleftCorner:
							for( j = 1; j < itemCount; j ++ )
								draw.DrawGradation2( rc , pt , 4 , perArray[j - 1] , perArray[j] , colorArray[j - 1] , colorArray[j] );
							break;
						case GradationType.BottomRightCorner:
							for( j = 1; j < itemCount; j ++ )
								draw.DrawGradation2( rc , pt , 4 , 100 - perArray[j] , 100 - perArray[j - 1] , colorArray[j] , colorArray[j - 1] );
							break;
						case GradationType.Middle:
							for( j = 1; j < itemCount; j ++ )
								draw.DrawGradation2( rc , pt , 4 , 100 - ( perArray[j] / 2 ), 100 - ( perArray[j - 1] / 2 ) , colorArray[j] , colorArray[j - 1] );
							for( j = 1; j < itemCount; j ++ )
								draw.DrawGradation2( rc , pt , 4 , perArray[j - 1] / 2 , perArray[j] / 2 , colorArray[j - 1] , colorArray[j] );
							break;
						case GradationType.Edge:
							for( j = 1; j < itemCount; j ++ )
								draw.DrawGradation2( rc , pt , 4 , 50 + ( perArray[j - 1] / 2 ) , 50 + ( perArray[j] / 2 ) , colorArray[j - 1] , colorArray[j] );
							for( j = 1; j < itemCount; j ++ )
								draw.DrawGradation2( rc , pt , 4 , 50 - ( perArray[j] / 2 ) , 50 - ( perArray[j - 1] / 2 ), colorArray[j] , colorArray[j - 1] );
							break;
					}
					break;
				// Every variant here passes positions and colors through unchanged with code 5, so
				// the variant bits make no difference for this direction.
				case GradationType.HideHorizontal:
					switch( (GradationType)(gradationType & 0x300000 ) )
					{
						case GradationType.UpperleftCorner:
							for( j = 1; j < itemCount; j ++ )
								draw.DrawGradation2( rc , pt , 5 , perArray[j - 1] , perArray[j] , colorArray[j - 1] , colorArray[j] );
							break;
						case GradationType.BottomRightCorner:
							for( j = 1; j < itemCount; j ++ )
								draw.DrawGradation2( rc , pt , 5 , perArray[j - 1] , perArray[j] , colorArray[j - 1] , colorArray[j] );
							break;
						case GradationType.Middle:
							for( j = 1; j < itemCount; j ++ )
								draw.DrawGradation2( rc , pt , 5 , perArray[j - 1] , perArray[j] , colorArray[j - 1] , colorArray[j] );
							break;
						case GradationType.Edge:
							for( j = 1; j < itemCount; j ++ )
								draw.DrawGradation2( rc , pt , 5 , perArray[j - 1] , perArray[j] , colorArray[j - 1] , colorArray[j] );
							break;
					}
					break;
				// Only two variants are handled here. Middle and Edge values draw nothing for this
				// direction.
				case GradationType.HideVertical:
					switch( (GradationType)(gradationType & 0x300000 ) )
					{
						case GradationType.UpperleftCorner:
							// Walks the pairs from last to first and mirrors the positions. With
							// stops 0, 40, 100, the pair 40→100 is drawn first as 0..60, then the
							// pair 0→40 as 60..100.
							for( j = itemCount - 1; j >= 1; j -- )
								draw.DrawGradation2( rc , pt , 9 , 100 - perArray[j] , 100 - perArray[j - 1] , colorArray[j] , colorArray[j - 1] );
							break;
						case GradationType.BottomRightCorner:
							for( j = 1; j < itemCount; j ++ )
								draw.DrawGradation2( rc , pt , 9 , perArray[j - 1] , perArray[j] , colorArray[j - 1] , colorArray[j] );
							break;
					}
					break;
			}
		}
	}
}
