namespace Nautilus.CCPLib
{
	// A magnetic card whose track 1 is in IATA format and track 2 in ABA format.
	public class BankCard : MagCard
	{
		public IATATrackFormat IATAData { get; } = new IATATrackFormat();

		public ABATrackFormat ABAData { get; } = new ABATrackFormat();

		// The result is the track search's; each format's Valid tells whether its track parsed.
		public override bool ExtractInfo(string data)
		{
			bool found = base.ExtractInfo(data);
			IATAData.ExtractInfo(Track1);
			ABAData.ExtractInfo(Track2);
			return found;
		}
	}
}
