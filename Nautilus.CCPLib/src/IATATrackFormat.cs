namespace Nautilus.CCPLib
{
	// Track 1 in IATA format (ISO/IEC 7813 format B):
	// %B PAN ^ SURNAME/FIRSTNAME ^ [country] expiry service discretionary ? [LRC]
	public class IATATrackFormat : TrackFormat
	{
		public string Surname { get; private set; } = "";

		public string FirstName { get; private set; } = "";

		public bool ExtractInfo(string track)
		{
			string[] name = Parse(track, @"\A%B(?<pan>[0-9]{1,19})\^(?<name>[^^?]{2,26})\^(?<rest>[^?]*)\?.?\z", '^')
				.Groups["name"].Value.Split(new[] { '/' }, 2);
			Surname = Valid ? name[0].Trim() : "";
			FirstName = Valid && name.Length == 2 ? name[1].Trim() : "";
			return Valid;
		}
	}
}
