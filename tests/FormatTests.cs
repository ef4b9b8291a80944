/*
 * Checks the text helpers on their own, with no scene: the bracketed array notation used in saves,
 * flag strings, 万/億 unit formatting, the payload encoding, RJ256 round trips, and the signed text
 * that Decrypt1 rejects once altered.
 */
using System.Collections.Generic;
using Xunit;

public class FormatTests
{
	[Fact]
	public void ArraysRoundTripThroughTheSaveNotation()
	{
		// Each item is followed by a comma inside the brackets. Null strings are written as
		// nothing, so two nulls give "[,,]".
		Assert.Equal("[1,0,3,]", NumberUtility.FromValues(new int[] { 1, 0, 3 }));
		Assert.Equal("[,,]", NumberUtility.FromValues(new string[2]));

		int[] ints;
		Assert.True(NumberUtility.TryValues("[1,0,3,]", out ints));
		Assert.Equal(new int[] { 1, 0, 3 }, ints);
		double[] doubles;
		Assert.True(NumberUtility.TryValues(NumberUtility.FromValues(new double[] { 1.5, 2 }), out doubles));
		Assert.Equal(new double[] { 1.5, 2 }, doubles);
		string[] names;
		Assert.True(NumberUtility.TryValues("[EnemyA,,]", out names));
		// The trailing comma only ends the last item, so "[EnemyA,,]" parses to two items, the
		// second an empty string.
		Assert.Equal(new string[] { "EnemyA", "" }, names);
	}

	[Fact]
	public void BadArrayTextGivesAnEmptyArray()
	{
		float[] floats;
		// One unparsable item fails the whole read, and the out array is left empty rather than
		// partly filled.
		Assert.False(NumberUtility.TryValues("[1,x,]", out floats));
		Assert.Empty(floats);
		// Text without brackets is refused.
		Assert.False(NumberUtility.TryValues("1,2", out floats));
	}

	[Fact]
	public void FlagsReadFromDigitsAndFromArrays()
	{
		// A plain digit string is read one character per flag, while bracketed text is read item
		// by item.
		Assert.Equal(new bool[] { true, false, true, true }, NumberUtility.ToBools("1011"));
		Assert.Equal(new bool[] { true, false }, NumberUtility.ToBools("[1,0,]"));
	}

	[Fact]
	public void UnitsStepEveryTenThousand()
	{
		Assert.Equal("9999", NumberUtility.FormatUnit(9999, 2, false));
		// 123456 is 12.3456万, rounded to two decimals as 12.35. An exact 3億 drops its zeros unless
		// the last argument is true.
		Assert.Equal("12.35万", NumberUtility.FormatUnit(123456, 2, false));
		Assert.Equal("3億", NumberUtility.FormatUnit(300000000, 2, false));
		Assert.Equal("3.00億", NumberUtility.FormatUnit(300000000, 2, true));
	}

	[Fact]
	public void PayloadRoundTrips()
	{
		string payload = EncryptUtility.EncodePayload(new Dictionary<string, string> { { "email", "a@b.example" }, { "chip", "12" } });
		// Values come back typed as object in a Dictionary<string, object>, while the key/value
		// text itself survives.
		var back = (Dictionary<string, object>)EncryptUtility.DecodePayload(payload);

		Assert.Equal("a@b.example", back["email"]);
		Assert.Equal("12", back["chip"]);
		Assert.Null(EncryptUtility.DecodePayload("not base64!"));

		string secret = EncryptUtility.EncryptRJ256("セーブ 42", EncryptUtility.sKy, EncryptUtility.sIV);
		Assert.Equal("セーブ 42", EncryptUtility.DecryptRJ256(secret, EncryptUtility.sKy, EncryptUtility.sIV));
	}

	[Fact]
	public void SignedTextIsRefusedOnceTampered()
	{
		// The text is signed with the separator, app name, timestamp and user id. Decrypt1 gets
		// its text back only when all of them match.
		string signed = EncryptUtility.Encrypt1("uid,42,chip,7", ',', "app", "1700000000", "u1");
		Assert.Equal("uid,42,chip,7", EncryptUtility.Decrypt1(signed, ',', "app", "1700000000", "u1"));

		// Changes one value inside the decoded text and encodes it again. Decrypt1 then gives an
		// empty string.
		string text = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(signed)).Replace("chip,7", "chip,9");
		string tampered = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(text));
		Assert.Equal(string.Empty, EncryptUtility.Decrypt1(tampered, ',', "app", "1700000000", "u1"));
		// The same signed text with a timestamp one second off is also refused.
		Assert.Equal(string.Empty, EncryptUtility.Decrypt1(signed, ',', "app", "1700000001", "u1"));
	}
}
