using System.Text.RegularExpressions;

namespace Nautilus.CCPLib
{
	// A primary account number (ISO/IEC 7812): 8 to 19 digits, the last the Luhn check digit.
	public class PrimaryAccountNumber
	{
		private string text = "";

		public bool Valid { get; private set; }

		public string MajorIndustryIdentifier { get; private set; } = "";

		public string IssuerIdentifierNumber { get; private set; } = "";

		// Digits 2-4 when the major industry identifier is 9.
		public string CountryCode { get; private set; } = "";

		public string IssuerIdentifier { get; private set; } = "";

		public string IndividualAccountIdentifier { get; private set; } = "";

		public bool ExtractData(string data)
		{
			text = data;
			Valid = Regex.IsMatch(data, @"\A[0-9]{8,19}\z") && LuhnSum(data) % 10 == 0;
			MajorIndustryIdentifier = IssuerIdentifierNumber = CountryCode = IssuerIdentifier = IndividualAccountIdentifier = "";
			if (Valid)
			{
				MajorIndustryIdentifier = data.Substring(0, 1);
				IssuerIdentifierNumber = data.Substring(0, 6);
				CountryCode = MajorIndustryIdentifier == "9" ? data.Substring(1, 3) : "";
				IssuerIdentifier = data.Substring(1 + CountryCode.Length, 5 - CountryCode.Length);
				IndividualAccountIdentifier = data.Substring(6, data.Length - 7);
			}
			return Valid;
		}

		// Every second digit from the right, the check digit's neighbour first, counts double.
		private static int LuhnSum(string digits)
		{
			int sum = 0;
			for (int i = 0; i < digits.Length; i++)
			{
				int digit = digits[digits.Length - 1 - i] - '0';
				sum += i % 2 == 0 ? digit : digit * 2 - (digit > 4 ? 9 : 0);
			}
			return sum;
		}

		public override string ToString()
		{
			return text;
		}
	}
}
