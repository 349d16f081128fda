namespace SearchMapScenes
{
	/// <summary>
	/// Running minimum and maximum of the values entered; both are 0 until the first Entry.
	/// </summary>
	public class Range
	{
		public int min;
		public int max;
		bool mEntered;

		public int size { get { return max - min; } }

		public void Entry(int value)
		{
			if (!mEntered || value < min)
			{
				min = value;
			}
			if (!mEntered || max < value)
			{
				max = value;
			}
			mEntered = true;
		}
	}
}
