/*
 * The test acts as the native caller: it allocates objects with Module1.@new, stores a GCHandle to
 * a managed parser at offset 4 and builds strings with ConstructString. It then calls Module1's
 * exported functions, whose results must match the managed parser's. Further tests check that
 * IataAssign copies strings while keeping its own handles, and that each JNI Init returns a peer
 * whose first int is a handle to the matching managed class.
 */
using System;
using System.Runtime.InteropServices;
using Nautilus.CCPLib;
using std;
using Xunit;

// Each test acts as the native or Java caller: memory from the runtime's operator new, the parser's
// handle in the object's slot, strings built by the runtime.
public unsafe class NativeTests
{
	// A card class's handle sits at offset 4, its strings from offset 8, 28 bytes apart.
	private static void Initialize(byte* native, object parser, int strings, string text)
	{
		*(int*)(native + 4) = (int)(IntPtr)GCHandle.Alloc(parser);
		// String i holds the text followed by i, for example "source0" to "source6".
		for (int i = 0; i < strings; i++)
		{
			fixed (char* chars = text + i)
			{
				Module1.ConstructString((n*)(native + 8 + 28 * i), chars);
			}
		}
	}

	private static byte* Create(int size, object parser)
	{
		byte* native = (byte*)Module1.@new((uint)size);
		// Zero strings: only the handle is set.
		Initialize(native, parser, 0, "");
		return native;
	}

	private static int Handle(byte* native) => *(int*)(native + 4);

	private static object Target(int handle) => ((GCHandle)new IntPtr(handle)).Target;

	[Fact]
	public void NativeClassesReachTheManagedParser()
	{
		CIATATrackFormat* iata = (CIATATrackFormat*)Create(sizeof(CIATATrackFormat), new IATATrackFormat());
		fixed (char* text = "%B4000123456789017^DOE/JOHN^2812101?")
		{
			Assert.True(Module1.IataExtractInfo(iata, text));
		}
		Assert.True(Module1.IataIsValid(iata));
		Assert.True(Module1.IataIsDateValid(iata));

		CABATrackFormat* aba = (CABATrackFormat*)Create(sizeof(CABATrackFormat), new ABATrackFormat());
		// Month 13 makes the date invalid, while the track itself is valid.
		fixed (char* text = ";4000123456789017=2813101?")
		{
			Assert.True(Module1.AbaExtractInfo(aba, text));
		}
		Assert.True(Module1.AbaIsValid(aba));
		Assert.False(Module1.AbaIsDateValid(aba));

		CPrimaryAccountNumber* pan = (CPrimaryAccountNumber*)Create(sizeof(CPrimaryAccountNumber), new PrimaryAccountNumber());
		fixed (char* text = "4000123456789018")
		{
			// The Luhn sum is 61, so the check digit fails.
			Assert.False(Module1.PanExtractData(pan, text));
		}
		Assert.False(Module1.PanIsValid(pan));

		CMagCard* card = (CMagCard*)Create(sizeof(CMagCard), new MagCard());
		// Only ";1?" is found, and it becomes track 2.
		fixed (char* text = "x;1?")
		{
			Assert.True(Module1.MagCardExtractInfo(card, text));
		}
		Assert.False(Module1.MagCardTrack1IsPresent(card));
		Assert.True(Module1.MagCardTrack2IsPresent(card));
		Assert.False(Module1.MagCardTrack3IsPresent(card));

		CBankCard* bank = (CBankCard*)Create(sizeof(CBankCard), new BankCard());
		// Empty text finds no track, so the result is false.
		fixed (char* text = "")
		{
			Assert.False(Module1.BankCardExtractInfo(bank, text));
		}
	}

	[Fact]
	public void IataAssignCopiesEachMemberAndKeepsOwnHandles()
	{
		byte* source = (byte*)Module1.@new((uint)sizeof(CIATATrackFormat));
		byte* target = (byte*)Module1.@new((uint)sizeof(CIATATrackFormat));
		IATATrackFormat parser = new IATATrackFormat();
		PrimaryAccountNumber pan = new PrimaryAccountNumber();
		Initialize(source, parser, 7, "source");
		// The account number object sits at offset 204 of the IATA class, with its handle at 208
		// and its strings from 212.
		Initialize(source + 204, pan, 6, "pan");
		Initialize(target, new IATATrackFormat(), 7, "target");
		Initialize(target + 204, new PrimaryAccountNumber(), 6, "other");

		Module1.IataAssign((CIATATrackFormat*)target, (CIATATrackFormat*)source);

		// The target gets a new handle to the source's parser rather than a copy of the source's
		// handle value.
		Assert.Same(parser, Target(Handle(target)));
		Assert.NotEqual(Handle(source), Handle(target));
		Assert.Same(pan, Target(Handle(target + 204)));
		Assert.NotEqual(Handle(source + 204), Handle(target + 204));
		for (int i = 0; i < 7; i++)
		{
			Assert.Equal("source" + i, new string(Module1.GetStringData((n*)(target + 8 + 28 * i))));
		}
		for (int i = 0; i < 6; i++)
		{
			Assert.Equal("pan" + i, new string(Module1.GetStringData((n*)(target + 212 + 28 * i))));
		}
	}

	[Fact]
	public void JniInitGivesEachClassAPeer()
	{
		Assert.IsType<ABATrackFormat>(Target(*(int*)Module1.Java_ccplib_ABATrackFormat_Init(null, null)));
		Assert.IsType<BankCard>(Target(*(int*)Module1.Java_ccplib_BankCard_Init(null, null)));
		Assert.IsType<IATATrackFormat>(Target(*(int*)Module1.Java_ccplib_IATATrackFormat_Init(null, null)));
		Assert.IsType<MagCard>(Target(*(int*)Module1.Java_ccplib_MagCard_Init(null, null)));
		Assert.IsType<PrimaryAccountNumber>(Target(*(int*)Module1.Java_ccplib_PrimaryAccountNumber_Init(null, null)));
	}
}
