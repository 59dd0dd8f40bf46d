/// <summary>
/// PChallengePoints.category values of the card points, the cards ChallengesBreakdownCards shows.
/// </summary>
public static class PCategory
{
    public const int TeamCardPoints = (int)ChallengePointsCategory.Yellow;
    public const int TeamCardHatTrickPoints = (int)ChallengePointsCategory.YellowRed;
    public const int TeamCardReturnPoints = (int)ChallengePointsCategory.Red;
}
