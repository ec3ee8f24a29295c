/*
 * Holds an int array of profile values and exposes its length, minimum, maximum, mean and standard
 * deviation, with the statistics computed by SVStatistics on each access. ToString joins the
 * values with a ';' after each one. Both constructors are private, so instances can only be
 * created from inside the class.
 */
using System.Drawing.Imaging;
using System.Text;
using CYVELIA.LORROLIO;

namespace CYVELIA.Imaging
{
	public class SVIPProfile
	{
      int[] m_aValues;

  		public override string ToString ( )
  		{
        int i;
        StringBuilder lStrBuilder = new StringBuilder();
        for (i=0; i<m_aValues.Length; i++)
        {
          // Each value is cast to uint before appending, so a negative value such as -1 prints as
          // 4294967295.
          lStrBuilder.Append((uint)m_aValues[i]);
          lStrBuilder.Append(";");
        }
        
        return lStrBuilder.ToString();
  		}
  		
    	public int[] Values
    	{
    	  get { return m_aValues; }
    	}
    	
    	public int Length
    	{
    	  get { return m_aValues.Length ; }
    	}
    	
    	public int Min
    	{
    	  get { return SVStatistics.Min(m_aValues); }
    	}
    	
    	public int Max
    	{
    	  get { return SVStatistics.Max(m_aValues); }
    	}

    	public double Mean
    	{
    	  get { return SVStatistics.Mean(m_aValues); }
    	}
    	
    	public double StdDev
    	{
    	  get { return SVStatistics.StdDev(m_aValues); }
    	}
    	
      private SVIPProfile(int[] aValues)
      {
        m_aValues = aValues;
      }
		private SVIPProfile ( uint length )
		{
		    // A length of 0 leaves m_aValues null.
		    if ( length > 0 )
			    m_aValues = new int [ length ];
		}
	}
}
