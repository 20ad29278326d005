/// <summary>
/// The server's codes: PLAYER_STATUS is a player's status as PlayerController.SetPlayerStatus
/// handles it by number.
/// </summary>
public class DataEnums
{
    public enum PLAYER_STATUS
    {
        ROUNDLOOSER = 0,
        ROUNDSTART = 1,
        PACKED = 2,
        ROUNDTURNSTART_SEECARD = 3,
        SEECARD = 4,
        ROUNDTURNSTART_BLIND = 5,
        SHOW = 6,
        SIDESHOWREQUEST = 7,
        SIDESHOWREQUESTACCEPT = 8,
        SIDESHOWREQUESTREJECT = 9,
        SIDESHOWLOOSER = 10,
        SIDESHOWCOMPLETE = 11,
        SIDESHOWWINNER = 12,
        ROUNDWINNER = 13,
        SHOWALLCARDS = 14
    }

    public enum GENDER
    {
        MALE = 1
    }
}
