/*
 * Holds a session's account identity and OAuth tokens; AccountInfo prints as e.g. "Live-12345" or
 * "Demo-12345", and UpdateTokens replaces all three token fields at once.
 */
using CTrader.Lib.v2.Trading;

namespace CTrader.Lib.v2.Session;

public class AccountInfo
{
    public long Login { get; set; }
    
    public long Id { get; set; }
    
    public bool IsLive { get; set; }

    public override string ToString()
    {
        return $"{(IsLive ? "Live" : "Demo")}-{Login}";
    }
}

public class StartInfo
{
    public AccountInfo AccountInfo { get; set; }
    
    public string TerminalHash { get; set; }
    
    public string TerminalName { get; set; }

    public string AccessToken { get; set; }
    
    public string RefreshToken { get; set; }
    
    /// <summary>
    /// Token lifetime in seconds, measured from SessionService.StartTime.
    /// </summary>
    public long ExpiresIn { get; set; }
    
    public void UpdateTokens(RefreshTokenModel tokens)
    {
        AccessToken = tokens.AccessToken;
        RefreshToken = tokens.RefreshToken;
        ExpiresIn = tokens.ExpiresIn;
    }
}
