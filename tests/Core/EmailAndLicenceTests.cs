/*
 * Checks input validation for support e-mails and that sending e-mail and checking a licence
 * online both report failure when nothing answers on the configured host and port.
 */
using System.Threading.Tasks;
using Common.Constants;
using Common.Primitives.Enums;
using WelroTor.Lib.Services.Email;
using WelroTor.Lib.Services.Registration;
using Xunit;

namespace WelroTor.Tests.Core
{
    public class EmailAndLicenceTests
    {
        [Fact]
        public async Task SupportRequestIsCheckedAndAnswersFailWithoutAServer()
        {
            var request = new EmailRequest { ClientEmail = "client@example.com", Recipient = "support@example.com", Subject = "Logs", Body = "Hello" };
            Assert.True(request.IsValid());
            // An address with no @ is refused, as is a recipient that lists a second address after
            // a semicolon.
            Assert.False(new EmailRequest { ClientEmail = "client at example.com", Recipient = "support@example.com" }.IsValid());
            Assert.False(new EmailRequest { ClientEmail = "client@example.com", Recipient = "support@example.com;nobody" }.IsValid());

            // A bad client address gives InvalidInputData, before any server is contacted.
            using (var invalid = new EmailSender(new EmailRequest { ClientEmail = "x", Recipient = "support@example.com" }))
                Assert.Equal(SendEmailResult.InvalidInputData, await invalid.SendEmailAsync());

            EmailSender.SmtpHost = "localhost";
            // A port just freed by FreePort, so nothing listens there and the send ends in Fail.
            EmailSender.SmtpPort = Core.MtHttpMessageServiceTests.FreePort();
            using var sender = new EmailSender(request);
            Assert.Equal(SendEmailResult.Fail, await sender.SendEmailAsync(2));
        }

        [Fact]
        public void LicenceChecksRefuseWithoutTheNativeLibraryAndTheServer()
        {
            var service = new RegistrationService();
            // Both keys are refused offline.
            Assert.False(service.CheckKey("UNREGISTERED"));
            Assert.False(service.CheckKey("FC4-1234-5678-9012"));

            // The licence link points at a port where nothing listens, so neither online check can
            // succeed; the first key also lacks the FC4 prefix.
            Const.GetLink[ConstLink.ApiLicenseCheck] = $"http://localhost:{Core.MtHttpMessageServiceTests.FreePort()}/api/license/check";
            Assert.False(service.CheckKeyOnline("XX4-1234"));
            Assert.False(service.CheckKeyOnline("FC4-1234-5678-9012"));
        }
    }
}
