using System;

// Gateway to the realtime data (party, matchmaking, chat, inbox, server time): for now only the members the callers use, with minimal bodies; the realtime behaviour is a later issue.
public static class FirebaseGW
{
    public static bool firebaseOnline = false;
    public static bool syncComplete;

    public static void AuthFirebase() { }

    public static long GetFirebaseTime()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }

    public static void SetFirebaseTime() { }

    public static void SetParty(string partyKey) { }
    public static void ListenToParty() { }
    public static void SetPartyStatus(int status) { }
    public static void ResetParty() { }
    public static void RemoveParty() { }
    public static void RemovePlayer(int userId) { }
    public static void SetOwner(int userId) { }
    public static void PlayerSync(Party party) { }
    public static void FullSync(Party party) { }

    public static void SetMMC(string mmcId) { }
    public static void ListenToMMC() { }
    public static void ResetMMC() { }
    public static void SetMatch(object match) { }
    public static void SetMatchEnd() { }

    public static void SetClanChannel(int clanId) { }
    public static void ListenToClanMessages() { }
    public static void StopClanChannel() { }
    public static void ListenToMessages() { }
    public static void SetGlobalChannel() { }
    public static void ListenToGlobalMessages() { }
}
