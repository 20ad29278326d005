/// <summary>
/// Card suits. The values 1 to 4 are the ones GamePlayManger deals and the server sends; 0 is a card
/// not known to this client, shown face down.
/// </summary>
public enum CardType
{
    UNKNOWN = 0,
    Club = 1,
    Diamond = 2,
    Heart = 3,
    Spade = 4
}

/// <summary>
/// Card values; the number is the card's point, Ace ranking highest.
/// </summary>
public enum CardValue
{
    Two = 2,
    Three = 3,
    Four = 4,
    Five = 5,
    Six = 6,
    Seven = 7,
    Eight = 8,
    Nine = 9,
    Ten = 10,
    Jack = 11,
    Queen = 12,
    King = 13,
    Ace = 14
}

/// <summary>
/// Hand ranks in ascending order; a hand's points are the rank times 6000 plus its tiebreak,
/// which never reaches the next band.
/// </summary>
public enum HandType
{
    HighCard,
    Pair,
    Color,
    Sequence,
    PureSequence,
    Trail
}

public enum Genders
{
    Female = 0,
    Male = 1
}

public enum ProfileTypes
{
    FBProfile = 0,
    DefultAvatar = 1
}

/// <summary>
/// Login types as stored in GameManager.LoginType (an int), so they are int constants.
/// </summary>
public static class LoginTypes
{
    public const int Social = 0;
}

public enum Currency
{
    Silver = 0,
    Gold = 1
}

public enum GameStatus
{
    Wait = 1
}

public enum RoomTypes
{
    Practice = 0,
    PracticeVariation = 1,
    FriendsVariation = 3,
    CashVariation = 5
}

public enum RoomVariationName
{
    SimpleVariation = 0,
    AK47 = 1,
    Joker = 2,
    LowestJoker = 3,
    FaceOff = 4,
    WildCard = 5,
    Muflis = 6,
    FourByBoot = 7
}

/// <summary>
/// Player statuses the table reads from the server's round results.
/// </summary>
public enum EPlayerStatus
{
    BUSTED = 1,
    WIN = 13,
    LOSE = 14
}
