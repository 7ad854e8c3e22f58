/*
 * Checks that the PolicyLibrary of two separate programs is a single instance reporting the
 * GoingChasew version and its title; the second program's policy also supports registering.
 */
using Xunit;

namespace Going9.Tests
{
    public class PolicyTests
    {
        [Fact]
        public void Go9ManualAddIme_PolicyIsOneGoingChasew()
        {
            var policy = Go9ManualAddIme.PolicyLibrary.instance();
            // instance() must return the same object on every call.
            Assert.Same(policy, Go9ManualAddIme.PolicyLibrary.instance());
            Assert.Equal(Go9ManualAddIme.VersionPolicy.PolicyVersion.GoingChasew, policy.getVersion);
            Assert.Equal("自然輸入法追音版", policy.getVersionTitle);
        }

        [Fact]
        public void CalbeVik_PolicyIsOneGoingChasewThatRegisters()
        {
            var policy = CalbeVik.PolicyLibrary.instance();
            Assert.Same(policy, CalbeVik.PolicyLibrary.instance());
            Assert.Equal(CalbeVik.VersionPolicy.PolicyVersion.GoingChasew, policy.getVersion);
            Assert.Equal("自然輸入法追音版", policy.getVersionTitle);
            Assert.True(policy.isSupportRegister);
        }
    }
}
