using System.Net.Mail;

namespace WelroTor.Lib.Services.Email
{
    public static class EmailChecker
    {
        /// <summary>
        /// True for one plain address such as "name@example.com".
        /// </summary>
        public static bool IsValid(string email) =>
            !string.IsNullOrWhiteSpace(email) && MailAddress.TryCreate(email, out var address) && address.Address == email;
    }
}
