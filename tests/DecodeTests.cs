using Xunit;

namespace Tests
{
	/// <summary>The game reads each answer of its server through ErrorCode.Decode, with Unity's JsonUtility rules.</summary>
	public class DecodeTests
	{
		[Fact]
		public void ServerAnswerIsDecodedIntoTheDataClass()
		{
			var status = ErrorCode.Decode<LoginStatus>("{\"status\":0,\"data\":{\"session_key\":\"abc\",\"userstatus\":2}}");

			Assert.Equal(0, status.status);
			Assert.Equal("abc", status.data.session_key);
			// userstatus 2 decodes to Ban.
			Assert.Equal(LoginStatus.UserStatus.Ban, status.data.userstatus);
		}

		[Fact]
		public void AnswerThatIsNotJsonDecodesToNull()
		{
			// Text that is not JSON yields null rather than an exception.
			Assert.Null(ErrorCode.Decode<LoginStatus>("<html>502 Bad Gateway</html>"));
		}
	}
}
