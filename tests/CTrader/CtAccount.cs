using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CTrader.Api.v2;
using CTrader.Lib.v2.Interaction;
using CTrader.Lib.v2.Session;
using Xunit;

namespace WelroTor.Tests.CTrader
{
    /// <summary>
    /// A started terminal of one role on the stand-in's demo account; Client is the latest client
    /// the terminal's subscribe hook was given.
    /// </summary>
    internal sealed class CtAccount<T> where T : BaseInteractor
    {
        public T Interactor { get; private set; }

        public OpenClient Client { get; private set; }

        public string Hash { get; } = Guid.NewGuid().ToString("N");

        public static async Task<CtAccount<T>> Start(Func<Func<OpenClient, IEnumerable<IDisposable>>, T> create)
        {
            TestHost.Init();
            var account = new CtAccount<T>();
            account.Interactor = create(client => { account.Client = client; return Array.Empty<IDisposable>(); });
            Assert.True(await account.Interactor.Start(new StartInfo
            {
                AccountInfo = new AccountInfo { Id = 2000001, Login = 7000001 },
                TerminalHash = account.Hash,
                TerminalName = "ct-" + account.Hash,
                AccessToken = "access",
                RefreshToken = "refresh",
                ExpiresIn = 60
            }, CancellationToken.None));
            return account;
        }
    }

    internal static class Ct
    {
        /// <summary>
        /// Waits up to 5 s for the condition; it reads lists the client's worker changes, so a
        /// read that fails counts as not yet.
        /// </summary>
        public static async Task Until(Func<bool> condition)
        {
            bool Check()
            {
                try { return condition(); }
                catch (Exception) { return false; }
            }

            for (var i = 0; i < 100 && !Check(); i++)
                await Task.Delay(50);

            Assert.True(Check());
        }
    }
}
