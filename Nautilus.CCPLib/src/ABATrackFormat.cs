namespace Nautilus.CCPLib
{
	// Track 2 in ABA format: ; PAN = [country] expiry service discretionary ? [LRC]
	public class ABATrackFormat : TrackFormat
	{
		public bool ExtractInfo(string track)
		{
			Parse(track, @"\A;(?<pan>[0-9]{1,19})=(?<rest>[^?]*)\?.?\z", '=');
			return Valid;
		}
	}
}
