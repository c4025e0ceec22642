namespace CTrader.Lib.v2.Trading;

/// <summary>
/// Model of new access token and refresh token
/// </summary>
public class RefreshTokenModel
{
    /// <summary>
    /// Holds the values StartInfo.UpdateTokens copies over its own.
    /// </summary>
    public string AccessToken { get; set; }
    
    public string RefreshToken { get; set; }
    
    public long ExpiresIn { get; set; }
}
