using System.Text.RegularExpressions;

namespace Nautilus.CCPLib
{
	// What track 1 (IATA) and track 2 (ABA) hold after the primary account number.
	public abstract class TrackFormat
	{
		public PrimaryAccountNumber PAN { get; private set; } = new PrimaryAccountNumber();

		public string CountryCode { get; private set; } = "";

		public string ExpiryYear { get; private set; } = "";

		public string ExpiryMonth { get; private set; } = "";

		public string ServiceCode { get; private set; } = "";

		public string DiscretionaryData { get; private set; } = "";

		public bool Valid { get; private set; }

		public bool IsDateValid => ExpiryMonth.Length == 2 && int.Parse(ExpiryMonth) is >= 1 and <= 12;

		// The track must match pattern, whose groups pan and rest hold the account number and what
		// follows it: a 3-digit country code when the account number begins with 59, the expiry date
		// YYMM and the 3-digit service code, each of which may be a lone separator instead, then the
		// discretionary data.
		protected Match Parse(string track, string pattern, char separator)
		{
			Valid = false;
			PAN = new PrimaryAccountNumber();
			CountryCode = ExpiryYear = ExpiryMonth = ServiceCode = DiscretionaryData = "";
			Match match = Regex.Match(track, pattern, RegexOptions.Singleline);
			if (!match.Success)
			{
				return match;
			}
			string pan = match.Groups["pan"].Value;
			string country = pan.StartsWith("59") ? "(?<cc>[0-9]{3})" : "";
			string missing = Regex.Escape(separator.ToString());
			Match fields = Regex.Match(match.Groups["rest"].Value,
				@"\A" + country + "(?:(?<yy>[0-9]{2})(?<mm>[0-9]{2})|" + missing + ")(?:(?<sc>[0-9]{3})|" + missing + @")(?<dd>.*)\z",
				RegexOptions.Singleline);
			if (fields.Success)
			{
				PAN.ExtractData(pan);
				CountryCode = fields.Groups["cc"].Value;
				ExpiryYear = fields.Groups["yy"].Value;
				ExpiryMonth = fields.Groups["mm"].Value;
				ServiceCode = fields.Groups["sc"].Value;
				DiscretionaryData = fields.Groups["dd"].Value;
				Valid = true;
			}
			return match;
		}
	}
}
