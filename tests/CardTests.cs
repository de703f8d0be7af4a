/*
 * Each test gives the card parsers a sample swipe and checks the fields they return. MagCard finds
 * the raw tracks, the IATA and ABA formats split tracks 1 and 2 into fields, and
 * PrimaryAccountNumber checks and splits the account number. Several tests reuse one parser object
 * across calls to show that each ExtractInfo or ExtractData clears what an earlier call left.
 */
using System.IO;
using Nautilus.CCPLib;
using Xunit;

public class CardTests
{
	[Fact]
	public void SampleSwipeParsesThroughBankCard()
	{
		BankCard card = new BankCard();

		// The path is relative to the test run's working directory, so the sample file must sit
		// four levels up from it.
		Assert.True(card.ExtractInfo(File.ReadAllText("../../../../SimpleSharpTest/example.txt")));
		Assert.True(card.Track1IsPresent && card.Track2IsPresent && card.Track3IsPresent);
		Assert.True(card.IATAData.Valid);
		Assert.Equal("JOHN", card.IATAData.FirstName);
		Assert.True(card.IATAData.PAN.Valid);
		Assert.True(card.IATAData.IsDateValid);
		Assert.True(card.ABAData.Valid);
		// The two tracks are parsed independently, so equal account number text shows that they
		// agree.
		Assert.Equal(card.IATAData.PAN.ToString(), card.ABAData.PAN.ToString());
	}
}

public class TrackTests
{
	[Fact]
	public void MagCardFindsTracksAndStartsAfresh()
	{
		MagCard card = new MagCard();

		// The text before % is skipped. Track 2 is the first ;..? in the text, ";12=3?", and track
		// 3 is the next one after it, ";45=6?". The trailing ";78?" is never read.
		Assert.True(card.ExtractInfo("noise%B1^A/B^?x;12=3?\r\n;45=6?;78?"));
		Assert.Equal("%B1^A/B^?", card.Track1);
		Assert.Equal(";12=3?", card.Track2);
		Assert.Equal(";45=6?", card.Track3);

		// This text has no % and no second ;..?, so tracks 1 and 3 become empty instead of keeping
		// the first call's values.
		Assert.True(card.ExtractInfo(";12=3?"));
		Assert.False(card.Track1IsPresent);
		Assert.True(card.Track2IsPresent);
		Assert.False(card.Track3IsPresent);
	}

	[Fact]
	public void Track1ParsesIataFields()
	{
		IATATrackFormat track = new IATATrackFormat();

		// The name field splits at its first slash into surname and first name, and each is
		// trimmed only at its ends. The x after ? is accepted as the single LRC character.
		Assert.True(track.ExtractInfo("%B4000123456789017^DOE/JOHN A^2812101DATA^1?x"));
		Assert.Equal("DOE", track.Surname);
		Assert.Equal("JOHN A", track.FirstName);
		Assert.Equal("4000123456789017", track.PAN.ToString());
		Assert.Equal("28", track.ExpiryYear);
		Assert.Equal("12", track.ExpiryMonth);
		Assert.True(track.IsDateValid);
		Assert.Equal("101", track.ServiceCode);
		Assert.Equal("", track.CountryCode);
		// The rest "2812101DATA^1" gives year 28, month 12 and service code 101. The discretionary
		// data keeps its ^ because the rest group takes any character except ?.
		Assert.Equal("DATA^1", track.DiscretionaryData);
	}

	[Fact]
	public void Track2ParsesAbaFields()
	{
		ABATrackFormat track = new ABATrackFormat();

		Assert.True(track.ExtractInfo(";4000123456789017=2812101999?"));
		Assert.True(track.PAN.Valid);
		Assert.Equal("28", track.ExpiryYear);
		Assert.Equal("12", track.ExpiryMonth);
		Assert.Equal("101", track.ServiceCode);
		Assert.Equal("999", track.DiscretionaryData);
	}

	[Fact]
	public void AccountNumberParts()
	{
		PrimaryAccountNumber pan = new PrimaryAccountNumber();

		// The Luhn sum is 60. The issuer identifier is digits 2-6, and the individual part runs
		// from digit 7 up to the check digit, 16 - 7 = 9 digits.
		Assert.True(pan.ExtractData("4000123456789017"));
		Assert.Equal("4", pan.MajorIndustryIdentifier);
		Assert.Equal("400012", pan.IssuerIdentifierNumber);
		Assert.Equal("", pan.CountryCode);
		Assert.Equal("00012", pan.IssuerIdentifier);
		Assert.Equal("345678901", pan.IndividualAccountIdentifier);

		// Major industry identifier 9: digits 2-4 are the country code.
		Assert.True(pan.ExtractData("9840011234567891"));
		Assert.Equal("840", pan.CountryCode);
		// A 3-digit country code leaves 5 - 3 = 2 digits, "01", for the issuer.
		Assert.Equal("01", pan.IssuerIdentifier);
		Assert.Equal("123456789", pan.IndividualAccountIdentifier);
	}

	[Fact]
	public void AbsentFieldsStayEmpty()
	{
		IATATrackFormat iata = new IATATrackFormat();
		// The rest "^^DATA" holds a lone ^ for the expiry date, another for the service code, then
		// the discretionary data. A name without a slash leaves the first name empty.
		Assert.True(iata.ExtractInfo("%B4000123456789017^DOE^^^DATA?"));
		Assert.Equal("DOE", iata.Surname);
		Assert.Equal("", iata.FirstName);
		Assert.Equal("", iata.ExpiryYear);
		Assert.False(iata.IsDateValid);
		Assert.Equal("", iata.ServiceCode);
		Assert.Equal("DATA", iata.DiscretionaryData);

		ABATrackFormat aba = new ABATrackFormat();
		// The regex consumes the first =, so the rest is "==". Its two separators stand for the
		// expiry date and the service code, which leaves the discretionary data empty.
		Assert.True(aba.ExtractInfo(";4000123456789017===?"));
		Assert.Equal("", aba.ExpiryMonth);
		Assert.Equal("", aba.ServiceCode);
		Assert.Equal("", aba.DiscretionaryData);
	}

	[Fact]
	public void CountryCodeOnlyAfterA59AccountNumber()
	{
		IATATrackFormat iata = new IATATrackFormat();
		// The rest "2762812101" gives country code 276, year 28, month 12 and service code 101.
		Assert.True(iata.ExtractInfo("%B5991234567890129^DOE/JOHN^2762812101?"));
		Assert.Equal("276", iata.CountryCode);
		Assert.Equal("28", iata.ExpiryYear);
		Assert.Equal("101", iata.ServiceCode);

		ABATrackFormat aba = new ABATrackFormat();
		Assert.True(aba.ExtractInfo(";5991234567890129=276==?"));
		Assert.Equal("276", aba.CountryCode);

		// Without 59 the same digits are the expiry date, and month 62 is no date.
		Assert.True(aba.ExtractInfo(";4000123456789017=2762812101?"));
		// Traced: year 27, month 62, service code 812 and discretionary data 101.
		Assert.Equal("", aba.CountryCode);
		Assert.Equal("62", aba.ExpiryMonth);
		Assert.False(aba.IsDateValid);
	}

	[Fact]
	public void CheckDigitAndLengthDecideAccountNumber()
	{
		PrimaryAccountNumber pan = new PrimaryAccountNumber();
		// Check digit 8 raises the Luhn sum from 60 to 61. The parts are cleared, but ToString
		// still returns the text given.
		Assert.False(pan.ExtractData("4000123456789018"));
		Assert.Equal("4000123456789018", pan.ToString());
		Assert.Equal("", pan.MajorIndustryIdentifier);
		// Seven digits is below the minimum of 8. Eight zeros pass because the Luhn sum 0 is a
		// multiple of 10. Twenty digits exceeds 19, and a letter fails the digit pattern.
		Assert.False(pan.ExtractData("0000000"));
		Assert.True(pan.ExtractData("00000000"));
		Assert.False(pan.ExtractData("00000000000000000000"));
		Assert.False(pan.ExtractData("0000000a0"));

		// A track stays valid with an invalid account number.
		IATATrackFormat track = new IATATrackFormat();
		Assert.True(track.ExtractInfo("%B4000123456789018^DOE/JOHN^2812101?"));
		Assert.False(track.PAN.Valid);
	}

	[Fact]
	public void WrongSentinelsOrSeparatorsMakeTrackInvalid()
	{
		IATATrackFormat iata = new IATATrackFormat();
		// The failing inputs are, in order: B missing after %, a ; start sentinel, = as
		// separators, a one-letter name below the 2-character minimum, and no end sentinel.
		Assert.False(iata.ExtractInfo("%4000123456789017^DOE/JOHN^2812101?"));
		Assert.False(iata.ExtractInfo(";B4000123456789017^DOE/JOHN^2812101?"));
		Assert.False(iata.ExtractInfo("%B4000123456789017=DOE/JOHN=2812101?"));
		Assert.False(iata.ExtractInfo("%B4000123456789017^D^2812101?"));
		Assert.False(iata.ExtractInfo("%B4000123456789017^DOE/JOHN^2812101"));
		// A failed parse clears the surname set by an earlier call.
		Assert.Equal("", iata.Surname);

		ABATrackFormat aba = new ABATrackFormat();
		Assert.False(aba.ExtractInfo("%4000123456789017=2812101?"));
		Assert.False(aba.ExtractInfo(";4000123456789017^2812101?"));
		// Twenty digits exceeds the 19 the track pattern allows.
		Assert.False(aba.ExtractInfo(";40001234567890170000=2812101?"));
		// With 59 the rest "2812101" yields country code 281 and expiry 2101, which leaves nothing
		// for the service code.
		Assert.False(aba.ExtractInfo(";5991234567890129=2812101?x"));
	}

	[Fact]
	public void EmptyInputFindsNothing()
	{
		BankCard card = new BankCard();
		Assert.True(card.ExtractInfo("%B4000123456789017^DOE/JOHN^2812101?;4000123456789017=2812101?"));

		Assert.False(card.ExtractInfo(""));
		Assert.False(card.Track1IsPresent || card.Track2IsPresent || card.Track3IsPresent);
		Assert.False(card.IATAData.Valid);
		Assert.False(card.ABAData.Valid);
		// Parse gives PAN a new object before matching, so a failed track leaves empty account
		// text.
		Assert.Equal("", card.IATAData.PAN.ToString());
		Assert.False(new PrimaryAccountNumber().ExtractData(""));
	}
}
