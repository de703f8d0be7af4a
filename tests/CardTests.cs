using System.IO;
using Nautilus.CCPLib;
using Xunit;

public class CardTests
{
	[Fact]
	public void SampleSwipeParsesThroughBankCard()
	{
		BankCard card = new BankCard();

		Assert.True(card.ExtractInfo(File.ReadAllText("../../../../002_SimpleSharpTest/example.txt")));
		Assert.True(card.Track1IsPresent && card.Track2IsPresent && card.Track3IsPresent);
		Assert.True(card.IATAData.Valid);
		Assert.Equal("JOHN", card.IATAData.FirstName);
		Assert.True(card.IATAData.PAN.Valid);
		Assert.True(card.IATAData.IsDateValid);
		Assert.True(card.ABAData.Valid);
		Assert.Equal(card.IATAData.PAN.ToString(), card.ABAData.PAN.ToString());
	}
}
