/*
 * Reads a text file, hands its whole contents to a BankCard parser and, when ExtractInfo reports
 * success, prints the three raw tracks followed by the fields of the track-1 (IATA) and track-2
 * (ABA) views. Each view is printed only if its own Valid flag is set, and its PAN breakdown only
 * if that PAN's Valid flag is set, so a partly parsed card still shows whatever passed. The
 * program then waits for a key before exiting.
 */
using System;
using System.IO;
using Nautilus.CCPLib;

namespace SimpleSharpTest
{
    class Program
    {
        static void Main(string[] args)
        {
            // The path is relative, so it resolves against the current working directory rather
            // than the executable's folder; a missing file throws here before any parsing starts.
            String data = File.ReadAllText(@".\example.txt");

            BankCard card = new BankCard();
            // ExtractInfo has to run before any card property is read, and nothing from the card
            // is printed unless it returns true.
            if (card.ExtractInfo(data))
            {
                Console.WriteLine("Extract data from BankCard compleate!");

                Console.WriteLine("Track1: {0}", card.Track1);
                Console.WriteLine("Track2: {0}", card.Track2);
                Console.WriteLine("Track3: {0}", card.Track3);

                if (card.IATAData.Valid)
                {
                    IATATrackFormat iata = card.IATAData;
                    Console.WriteLine("Data form track1 (IATA format)");
                    Console.WriteLine("\tFirst Name: {0}", iata.FirstName);
                    Console.WriteLine("\tSurname: {0}", iata.Surname);

                    // The PAN text is printed even when invalid so the raw value stays visible;
                    // its component fields are shown only inside the Valid check below.
                    Console.WriteLine("\tPAN({0}): {1}", iata.PAN.Valid ? "valid" : "invalid", iata.PAN.ToString());
                    if (iata.PAN.Valid)
                    {
                        PrimaryAccountNumber pan = iata.PAN;
                        Console.WriteLine("\t\tCountryCode: {0}", pan.CountryCode);
                        Console.WriteLine("\t\tIndividual Account Ident.: {0}", pan.IndividualAccountIdentifier);
                        Console.WriteLine("\t\tIssure Identifire: {0}", pan.IssuerIdentifier);
                        Console.WriteLine("\t\tIssure Identifire Number: {0}", pan.IssuerIdentifierNumber);
                        Console.WriteLine("\t\tMajor Industry Ident.: {0}", pan.MajorIndustryIdentifier);
                    }

                    // Month and year are printed whatever IsDateValid says; the flag only sets the
                    // label.
                    Console.WriteLine("\tExpiry date({0}): Month {1}, Year {2}", iata.IsDateValid ? "valid" : "invalid", iata.ExpiryMonth, iata.ExpiryYear);
                    Console.WriteLine("\tService Code: {0}", iata.ServiceCode);
                    Console.WriteLine("\tCountry Code: {0}", iata.CountryCode);
                    Console.WriteLine("\tDiscretionary Data: {0}", iata.DiscretionaryData);
                }

                // Checked independently of IATAData, so either section can appear without the
                // other.
                if (card.ABAData.Valid)
                {
                    ABATrackFormat aba = card.ABAData;
                    Console.WriteLine("Data form track2 (ABA format):");

                    Console.WriteLine("\tPAN({0}): {1}", aba.PAN.Valid ? "valid" : "invalid", aba.PAN.ToString());
                    if (aba.PAN.Valid)
                    {
                        PrimaryAccountNumber pan = aba.PAN;
                        Console.WriteLine("\t\tCountryCode: {0}", pan.CountryCode);
                        Console.WriteLine("\t\tIndividual Account Ident.: {0}", pan.IndividualAccountIdentifier);
                        Console.WriteLine("\t\tIssure Identifire: {0}", pan.IssuerIdentifier);
                        Console.WriteLine("\t\tIssure Identifire Number: {0}", pan.IssuerIdentifierNumber);
                        Console.WriteLine("\t\tMajor Industry Ident.: {0}", pan.MajorIndustryIdentifier);
                    }

                    Console.WriteLine("\tExpiry date({0}): Month {1}, Year {2}", aba.IsDateValid ? "valid" : "invalid", aba.ExpiryMonth, aba.ExpiryYear);
                    Console.WriteLine("\tService Code: {0}", aba.ServiceCode);
                    Console.WriteLine("\tCountry Code: {0}", aba.CountryCode);
                    Console.WriteLine("\tDiscretionary Data: {0}", aba.DiscretionaryData);
                }
            }
            else
            {
                Console.WriteLine("Extract data from BankCard failed!");
            }
            Console.Write("\n\n\nPress any key...");
            // Holds the console open until a key is pressed; if input is redirected, ReadKey
            // throws instead of waiting.
            Console.ReadKey();
        }
    }
}
