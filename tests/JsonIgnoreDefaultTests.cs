/*
 * Tests JsonIgnoreDefaultAttribute.ShouldIgnore. A member marked with the attribute is ignored
 * while the instance holds that member type's default, and is kept once it is set. Unmarked
 * members, a null member and a marked method are not ignored.
 */
using System.Reflection;
using JsonFx.Json;
using Xunit;

public class JsonIgnoreDefaultTests
{
	class Sample
	{
		[JsonIgnoreDefault] public int count;
		[JsonIgnoreDefault] public string Name { get; set; }
		/// <summary>
		/// A nullable int defaults to null, so the 0 assigned below counts as set rather than
		/// default.
		/// </summary>
		[JsonIgnoreDefault] public int? limit;
		public int plain;
	}

	static MemberInfo Member(string name)
	{
		// GetMember returns an array, and the first entry is taken; each name here matches a
		// single field or property.
		return typeof(Sample).GetMember(name)[0];
	}

	[Fact]
	public void IgnoresOnlyMarkedMembersAtTheirDefault()
	{
		var atDefault = new Sample();
		var set = new Sample { count = 3, Name = "x", plain = 0, limit = 0 };

		Assert.True(JsonIgnoreDefaultAttribute.ShouldIgnore(Member("count"), atDefault));
		Assert.False(JsonIgnoreDefaultAttribute.ShouldIgnore(Member("count"), set));
		Assert.True(JsonIgnoreDefaultAttribute.ShouldIgnore(Member("Name"), atDefault));
		Assert.False(JsonIgnoreDefaultAttribute.ShouldIgnore(Member("Name"), set));
		Assert.True(JsonIgnoreDefaultAttribute.ShouldIgnore(Member("limit"), atDefault));
		Assert.False(JsonIgnoreDefaultAttribute.ShouldIgnore(Member("limit"), set));
		// plain still holds its default 0, so the false result comes from the missing attribute
		// alone.
		Assert.False(JsonIgnoreDefaultAttribute.ShouldIgnore(Member("plain"), set));
		Assert.False(JsonIgnoreDefaultAttribute.ShouldIgnore(null, set));
	}

	[Fact]
	public void NeverIgnoresAMemberThatIsNeitherFieldNorProperty()
	{
		Assert.False(JsonIgnoreDefaultAttribute.ShouldIgnore(typeof(MarkedMethod).GetMethod("Run"), new MarkedMethod()));
	}

	class MarkedMethod
	{
		[JsonIgnoreDefault] public void Run() {}
	}
}
