/// <summary>
/// Counts coins and crystals collected during one run by subscribing Earn to Control.OnCollect on
/// construction, and reads the stored best score at that moment for the IsNewBest comparison.
/// Finish writes the current coin count as the passport's best score and unsubscribes, so an
/// unfinished instance keeps counting collections.
/// </summary>
public class GameScore
{
	public GameScore()   	{
        best_coins = GameController.Instance.Passport.BestScore;
        cry = 0;
        coins = 0;

        Control.OnCollect += Earn;
    }

	public int Coins
    {
        get { return coins; }
    }
	public int Cry
    {
        get { return cry; }
    }
    public int BestScore
    {
        get { return best_coins; }
    }
	public bool IsNewBest
    {
        get { return coins > best_coins; }
    }
    
	public void Finish()
    {
        GameController.Instance.Passport.BestScore = coins;
        Control.OnCollect -= Earn;
    }

    public void Earn(ElementType type)
    {
        switch (type)
        {
            case ElementType.Coin:
                coins++;
                break;
            case ElementType.Crystal:
                cry++;
                break;
            default:
                break;
        }
    }

    int coins;
    int cry;
	int best_coins;
}
