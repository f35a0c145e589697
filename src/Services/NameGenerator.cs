/*
 * Produces random credentials for new accounts. The name joins one word from each list with a
 * number, and the password is a six-digit number drawn from a cryptographic generator.
 */
using System.Security.Cryptography;
using UnityEngine;

namespace Crossing.Services
{
	public class NameGenerator
	{
		public static string[] FirstNames = new string[] { "Brain", "Cat", "Rock", "Bob", "Delboy", "Robby", "Jimmy", "Rob", "Sick", "Hot", "Epic", "Confused", "Manic", "Deranged", "Crazy", "Rabid" };

		public static string[] LastNames = new string[] { "Crasher", "Burner", "Driver", "Fire", "Hobo", "Racer", "Smasher", "Crusher", "Destroyer" };

		public static int MinNumber = 10000;

		public static int MaxNumber = 99999;


		public static string Name()
		{
			string first = FirstNames[Random.Range(0, FirstNames.Length)];
			string last = LastNames[Random.Range(0, LastNames.Length)];
			// Integer Random.Range excludes the max, so the number runs from 10000 to 99998.
			// Example: "Deranged" + "Destroyer" has 17 characters, which leaves 3 digits.
			string number = Random.Range(MinNumber, MaxNumber).ToString();
			// PlayFab usernames hold at most 20 characters, so long name pairs get fewer digits.
			return first + last + number.Substring(0, Mathf.Min(number.Length, 20 - first.Length - last.Length));
		}


		public static string Password()
		{
			using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
			{
				byte[] bytes = new byte[4];
				rng.GetBytes(bytes);
				uint value = System.BitConverter.ToUInt32(bytes, 0);
				// value % 899999 spans 0 to 899998, so the result lies in 100000 to 999998 and
				// always has six digits.
				return (100000 + (int)(value % 899999)).ToString();
			}
		}
	}
}
