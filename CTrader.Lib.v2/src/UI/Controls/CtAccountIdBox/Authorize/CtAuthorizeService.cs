/*
 * Runs cTrader web authorization for a terminal page and turns the result into a choice of trading
 * account. Init creates a WebAuthorize and subscribes SetData to its data event, and LoginCommand
 * starts authorization, so Init must run first. SetData stores the tokens in the expert data,
 * connects a trading service, fetches the trader's accounts and posts FillAccounts to the
 * dispatcher, which fills CollectionItems. Choosing an item writes that account's id, login and
 * live flag into the expert data and the terminal name. Check reports whether the tokens were
 * valid, and ApplySettings unsubscribes from the event.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Threading.Tasks;
using CTrader.Api.v2.Auth;
using CTrader.Lib.v2.Session;
using WelroTor.Lib.UI;
using Common.Dependency;
using Common.Logger;
using CTrader.Api.v2.Helpers;
using CTrader.Lib.v2.Trading.Services;
using WelroTor.Lib.Data.Expert.CTrader;
using CTrader.Lib.v2.UI.Controls.Terminal;
using WelroTor.Lib.UI.Controls.Builder.Pages.Main.Services;
using WelroTor.Lib.UI.Commands.Base;
using WelroTor.Lib.Data.Expert;
using Common.Dependency.Terminal;

namespace CTrader.Lib.v2.UI.Controls.CtAccountIdBox.Authorize
{
    public class CtAuthorizeService : BuilderPageMainService
    {
        private RelayCommand _loginCommand;
        private List<AccountInfo> _accounts;
        private WebAuthorize _authorize;
        private bool _isValid;
        private string _selectedItemProperty;
        /// <summary>
        /// Starts as Demo. SetTokens copies it into CtIsLive, and SetAccountName later replaces it
        /// with the selected account's live flag.
        /// </summary>
        private Mode _tradingMode = Mode.Demo;

        public RelayCommand LoginCommand
        {
            // Created on first read. The result of Authorize does not come back here; it arrives
            // later through SetData.
            get => _loginCommand ?? (_loginCommand = new RelayCommand(obj => {
                _authorize.Authorize();
            }, null)); 
        }
        public ObservableCollection<string> CollectionItems { get; }
        private ICtBaseExpertData CtExpertData => Terminal.ExpertData as ICtBaseExpertData;
        private CtTerminalViewModel CtTerminal => Terminal as CtTerminalViewModel;

        public CtAuthorizeService()
        {
            CollectionItems = new ObservableCollection<string>();
        }

        public override void Init(WelroTor.Lib.UI.Controls.Terminal.TerminalViewModel terminalViewModel)
        {
            base.Init(terminalViewModel);
            _accounts = new List<AccountInfo>();
            _authorize = new WebAuthorize();
            AttachEvents();
        }

        /// <summary>
        /// True only after the most recent token delivery was non-null and had no error code. It
        /// does not depend on the accounts having loaded.
        /// </summary>
        public override bool Check()
        {
            return this._isValid;
        }

        public override void ApplySettings()
        {
            DetachEvents();
        }

        private void AttachEvents()
        {
            this._authorize.SetDataEvent += this.SetData;
        }

        private void DetachEvents()
        {
            this._authorize.SetDataEvent -= this.SetData;
        }

        private async Task SetData(Token tokens)
        {
            // A null token or any error code counts as failure, and authorization is started again
            // instead of continuing.
            _isValid = tokens != null && tokens.ErrorCode == null;
            if (!_isValid)
            {
                _authorize.Authorize();
                return;
            }

            SetTokens(tokens);
            var service = Host.GetService<ITradingService>();
            service.SetApi(Host.GetService<IApiService>());
            await service.Connect();

            IReadOnlyList<ProtoOACtidTraderAccount> accounts = null;
            var attempts = 1;
            // attempts is tested before it is incremented, so the body runs for 1, 2 and 3, which
            // is three tries. The warning prints 2, 3 and 4 because the counter has already moved
            // on.
            while (attempts++ <= 3)
            {
                var task = service.GetAccounts(tokens.AccessToken);
                // Each try waits at most 10 seconds. A request that times out is not cancelled,
                // and the next try issues a new GetAccounts call. task.Result does not block
                // because WhenAny returned the finished task, but it rethrows if that task
                // faulted.
                if (await Task.WhenAny(task, Task.Delay(TimeSpan.FromSeconds(10))) == task)
                {
                    accounts = task.Result;
                    break;
                }
                Logger.Warning(LoggerTag.CT_WebAuthorize, $"[{attempts}] Error when trying to get accounts from the server");
            }
            // Disposed whether or not accounts arrived, so the service is used only for this
            // lookup.
            service.Dispose();
            if (accounts == null)
            {
                Logger.Error(LoggerTag.CT_WebAuthorize, "Failed to get list of accounts");
                return;
            }
            _accounts = accounts.Select(acc => new AccountInfo
            {
                Id = (long)acc.CtidTraderAccountId,
                IsLive = acc.IsLive,
                Login = acc.TraderLogin
            }).ToList();

            // CollectionItems is changed only through this queued call, so it runs on the
            // dispatcher thread and not on whatever thread the awaits resumed on.
            Host.Dispatcher.BeginInvoke(new Action(FillAccounts));
        }

        private void SetTokens(Token tokens)
        {
            this.CtExpertData.CtAccessToken = tokens.AccessToken;
            this.CtExpertData.CtRefreshToken = tokens.RefreshToken;
            // Stored as seconds left from now. Example: a token expiring one hour from now gives
            // 3600.
            this.CtExpertData.CtExpiry = (long)(tokens.ExpiresIn - DateTimeOffset.UtcNow).TotalSeconds;
            CtExpertData.CtIsLive = TradingMode == Mode.Live;
        }

        private void FillAccounts()
        {
            // Replaces all items and selects the first one, so the first account's details reach
            // the expert data at once. With no accounts the selection becomes null and nothing is
            // written.
            CollectionItems.Clear();
            _accounts.ForEach(a => CollectionItems.Add(a.ToString()));
            SelectedItemProperty = CollectionItems.FirstOrDefault();
            SetAccountName();
        }

        private void SetAccountName()
        {
            if (SelectedItemProperty == null)
            {
                return;
            }

            // The item must contain exactly one '-', with a numeric login after it. Example:
            // "abc-12345" gives login 12345. Any other shape returns without change, and a
            // non-numeric second part makes long.Parse throw.
            var data = SelectedItemProperty.Split('-');
            if (data.Length != 2)
            {
                return;
            }

            var login = long.Parse(data[1]);
            var accountInfo = _accounts.FirstOrDefault(acc => acc.Login == login);
            if (accountInfo == null)
            {
                return;
            }
            CtExpertData.CtAccountId = accountInfo.Id;
            CtExpertData.CtLogin = accountInfo.Login;
            CtExpertData.CtIsLive = accountInfo.IsLive;
            Terminal.Name = SelectedItemProperty;
            TradingMode = accountInfo.IsLive ? Mode.Live : Mode.Demo;
        }

        public string SelectedItemProperty 
        {
            get => _selectedItemProperty; 
            set { 
                // Every assignment reruns SetAccountName, including assignments made from code.
                this.Set(ref _selectedItemProperty, value);
                SetAccountName();
            } 
        }
        public Mode TradingMode 
        { 
            get => _tradingMode;
            set => this.Set(ref _tradingMode, value); 
        }
    }
}
