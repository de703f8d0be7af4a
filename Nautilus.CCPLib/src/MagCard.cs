using System.Text.RegularExpressions;

namespace Nautilus.CCPLib
{
	// The tracks in the text a magnetic stripe reader delivers.
	public class MagCard
	{
		private static readonly Regex track1 = new Regex(@"%[^?]*\?");
		private static readonly Regex track23 = new Regex(@";[^?]*\?");

		public string Track1 { get; private set; } = "";

		public string Track2 { get; private set; } = "";

		public string Track3 { get; private set; } = "";

		public bool Track1IsPresent => Track1.Length != 0;

		public bool Track2IsPresent => Track2.Length != 0;

		public bool Track3IsPresent => Track3.Length != 0;

		// Track 1 runs from % to the next ?, track 2 from ; to the next ?, track 3 is the next ;..?
		// after track 2. True when at least one track is present.
		public virtual bool ExtractInfo(string data)
		{
			Match second = track23.Match(data);
			Track1 = track1.Match(data).Value;
			Track2 = second.Value;
			Track3 = second.Success ? track23.Match(data, second.Index + second.Length).Value : "";
			return Track1IsPresent || Track2IsPresent || Track3IsPresent;
		}
	}
}
