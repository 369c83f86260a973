// Chat and friends, voice and talk: the chat panel from the HUD, then the rules it rests on (friends and their
// colours, the list's limits, the voice toggle and the talk button in an online room, friends on the minimap).
using System.Linq;
using UnityEngine;
using Xunit;

public class ChatTests : World
{
    /// <summary>
    /// Counts the AudioSources that exist with a clip of this name, so 1 below means the chat sound
    /// was made once and 0 means it never was.
    /// </summary>
    static int Sounds(string clip) => Object.FindObjectsOfType<AudioSource>().Count(a => a.clip != null && a.clip.name == clip);
    /// <summary>
    /// The tests read index 0 as the newest entry: after the 22 messages below, [0] holds "m17" and
    /// [19] holds the oldest one kept.
    /// </summary>
    static UI_ChatItem[] Entries() => ChatMan.instance.chatContainer.GetComponentsInChildren<UI_ChatItem>();
    static Color Icon(int i) => Entries()[i].icon.color;
    /// <summary>
    /// Calls ChatMan's rpc_sendchat by name, as if a chat message from the player named name had
    /// arrived over the network.
    /// </summary>
    static void Say(string name, string msg) => Engine.Call(ChatMan.instance, "rpc_sendchat", name, msg);

    /// <summary>The level started from the menu (solo, a new online game, or joining the first listed game), run until
    /// the HUD shows.</summary>
    static void Play(string how = "solo")
    {
        Boot();
        Do("wait 0.1");
        // Any value other than "solo" or "create" takes the joining path, so "join" below is only
        // a label.
        if (how == "solo") { Do("click btnMenuSolo"); Do("click btnSolo"); }
        else if (how == "create") { Do("click btnMenuMulti"); Do("click btnMenuCreateGame"); Do("click btnCreateGame"); }
        else
        {
            Do("click btnMenuMulti");
            Do("click btnActiveGame(Clone)");
            Do("wait 0.5");   // in the room: the master (another player) says hello and sends the world's items
            // The player's own ID is passed, so the hello and the inventory (an empty string here)
            // are addressed to this player as the master would send them.
            Engine.Call(MasterManager.instance, "rpc_sayHelloFromMaster", PhotonNetwork.player.ID);
            Engine.Call(InvManager.instance, "rpc_sendFullInventory", PhotonNetwork.player.ID, "");
        }
        Do("wait 2.6");
        Assert.Equal("playing", GameManager.instance.state);
    }

    [Fact]
    public void G17_ChatOpensFromTheHudSendsAMessageAndCloses()
    {
        Play();
        Do("click BtnChat");
        // Opening chat pauses play with the reason "chat", and the HUD's menu button is hidden
        // while it is open.
        Assert.Equal(("chat", "chat"), (GameManager.instance.state, FocusMan.instance.pauseReason));
        Assert.DoesNotContain("button BtnMenu", Do("look"));
        // The extra spaces test trimming: the entry shows "hello there", and the input is cleared
        // after sending.
        Do("type txtMyChat   hello there  ");
        Do("click BtnSend");
        var look = Do("look");
        foreach (var shown in new[] { "input txtMyChat: ", "text txtPlayer: " + aa.instance.ppplayerName, "text txtMessage: hello there",
                     "button icon", "text LastChatMessage: hello there" })
            Assert.Contains(shown, look);
        // One's own message gets a blue icon; another player's gets red, or green once that player
        // is a friend.
        Assert.Equal(Color.blue, Icon(0));   // one's own
        Assert.Equal(1, Sounds("chatarrive"));
        Do("type txtMyChat    ");   // an empty message is not sent
        Do("click BtnSend");
        Assert.Single(Entries());

        // the talk panel, opened from the chat panel; each of its buttons closes it back to play
        Do("click BtnTalkOpen");
        Assert.Contains("button BtnSendEmail", Do("look"));
        Do("click BtnTalkClose");
        Assert.Equal("playing", GameManager.instance.state);
        Assert.DoesNotContain("button BtnSendEmail", Do("look"));
        Do("click BtnChat");
        Do("click BtnTalkOpen");
        Do("click BtnSendEmail");
        // Sending email opens a mailto: link and also closes the talk canvas.
        Assert.StartsWith("mailto:", Application.lastOpenedURL);
        Assert.False(TalkMan.instance.TalkCanvas.activeSelf);

        Do("click BtnChat");
        Do("click BtnHack");
        // BtnHack sets hmode on and aa.instance.ppturd to 1.
        Assert.Equal((true, 1), (PlayerManager.instance.hmode, aa.instance.ppturd));
        Do("click voiceToggle");   // offline: saved, but the voice stays disconnected
        Do("click BtnCloseChat");
        // Closing chat returns to play and clears the pause reason to "".
        Assert.Equal(("playing", ""), (GameManager.instance.state, FocusMan.instance.pauseReason));
        Assert.Contains("button BtnChat", Do("look"));
        Assert.DoesNotContain("button BtnSend", Do("look"));
        Do("press BtnTalk down");
        // Offline, holding the talk button neither connects voice nor shows the talking icon,
        // though ppvoicechat was saved as 1.
        Assert.Equal((1, ExitGames.Client.Photon.LoadBalancing.ClientState.Disconnected), (PlayerPrefs.GetInt("ppvoicechat"), PhotonVoiceNetwork.ClientState));
        Assert.False(PlayerManager.instance.player.transform.Find("talkingIcon").GetComponent<Renderer>().enabled);
    }

    [Fact]
    public void ChatIconsToggleFriendsWithNoticesAndColoursAndTheListKeepsTwenty()
    {
        Play();
        Do("click BtnChat");
        Do("click chatSound");   // sound off: entries still come, silently
        Say("Bob", "hi");
        Assert.Equal(Color.red, Icon(0));
        // Adding Bob as a friend saves him in LSFriendList, adds a "Friends" notice whose icon is
        // hidden, and turns Bob's icon green.
        Do("click icon");
        Assert.Equal("Bob", PlayerPrefs.GetString("LSFriendList"));
        Assert.Equal(new[] { "Friends", "Bob" }, Entries().Select(e => e.playerName.text));
        Assert.Equal("Added 'Bob' as a friend", Entries()[0].chatMessage.text);
        Assert.False(Entries()[0].icon.gameObject.activeSelf);
        Assert.Equal(Color.green, Icon(1));
        Say("Ann", "yo");
        Do("click icon#1");   // the newest, as `look` lists them: Ann's
        // Friends are saved joined by '|', in the order they were added.
        Assert.Equal("Bob|Ann", PlayerPrefs.GetString("LSFriendList"));
        Do("click icon#2");   // Bob's: removed again
        Assert.Equal("Removed 'Bob' from friends", Entries()[0].chatMessage.text);
        // Bob's entry, now the oldest (last), is red again, while Ann's at index 2 stays green.
        Assert.Equal((Color.red, Color.green), (Entries().Last().icon.color, Icon(2)));
        Assert.Equal("Ann", PlayerPrefs.GetString("LSFriendList"));
        Assert.Equal(0, Sounds("chatarrive"));

        // Five entries were already there: Bob's, Ann's and three notices.
        for (int i = 1; i <= 17; i++) { Say("Cy", "m" + i); Engine.Step(); }   // 22 sent: the 2 oldest go
        Assert.Equal(20, Entries().Length);
        // The two dropped are Bob's "hi" and the notice that he was added, so Ann's "yo" is now
        // the oldest entry kept.
        Assert.Equal(("m17", "yo"), (Entries()[0].chatMessage.text, Entries()[19].chatMessage.text));
        Assert.DoesNotContain(Log, l => l.Contains("Exception"));   // each removed entry's OnDestroy reached its icon
    }

    [Fact]
    public void AChatEntryIsGoneAfter240Seconds()
    {
        Scenes.Register();
        var entry = Object.Instantiate(Scenes.ChatItemPrefab);
        Engine.Step();
        // The first step and then 239.9 s: the entry must still exist just before 240 s.
        Engine.Step(239.9f);
        Assert.True(entry);
        Engine.Step(0.2f);
        // At 240.1 s the entry has been destroyed, so its Unity bool test gives false.
        Assert.False(entry);
    }

    [Fact]
    public void VoiceToggleConnectsInAnOnlineRoomAndTheTalkButtonTransmitsWhileHeld()
    {
        Play("create");
        var recorder = PlayerManager.instance.player.GetComponent<PhotonVoiceRecorder>();
        var talking = PlayerManager.instance.player.transform.Find("talkingIcon").GetComponent<Renderer>();
        // `look VoiceState` gives lines such as "text VoiceState: Joined"; the part after ": " is
        // the voice client's state.
        Assert.Equal("Disconnected", Do("look VoiceState").Single().Split(": ")[1]);
        Do("click BtnChat");
        Do("click voiceToggle");
        Do("wait 0.05");
        // In an online room the toggle connects voice within 0.05 s and saves ppvoicechat as 1.
        Assert.Equal((ExitGames.Client.Photon.LoadBalancing.ClientState.Joined, 1), (PhotonVoiceNetwork.ClientState, PlayerPrefs.GetInt("ppvoicechat")));
        // Joining voice alone neither detects nor transmits; sending waits for the talk button.
        Assert.False(recorder.Detect || recorder.Transmit);
        Do("click BtnCloseChat");
        Do("press BtnTalk down");
        Do("wait 0.05");
        Assert.Equal(new[] { "text VoiceState: TRANSMIT" }, Do("look VoiceState"));
        // Holding the talk button transmits and shows the player's talking icon.
        Assert.True(recorder.IsTransmitting && talking.enabled);
        Do("press BtnTalk up");
        // Releasing it stops sending at once, going back to Joined and hiding the icon.
        Assert.Equal(new[] { "text VoiceState: Joined" }, Do("look VoiceState"));
        Assert.False(recorder.Transmit || talking.enabled);

        Do("click BtnChat");
        Do("click voiceToggle");
        // Toggling again disconnects voice and saves 0.
        Assert.Equal((ExitGames.Client.Photon.LoadBalancing.ClientState.Disconnected, 0), (PhotonVoiceNetwork.ClientState, PlayerPrefs.GetInt("ppvoicechat")));
    }

    [Fact]
    public void SavedFriendsComeBackAndShowGreenOnTheMinimap()
    {
        PlayerPrefs.SetString("LSFriendList", "Bob|Ann");
        Scenes.Room("Dawn", 2, "16", "0", "", "0", "US");
        Play("join");
        // The saved list is read back at startup in its saved order.
        Assert.Equal(new[] { "Bob", "Ann" }, ChatMan.instance.friendsList);
        PhotonPlayer.Find(1).name = "Bob";
        PhotonPlayer.Find(2).name = "Cy";
        // Spawns a remote Player owned by owner, with view ID owner * 1000 + 1 (owner 2 gives
        // 2001).
        GameObject Remote(int owner) => Engine.Instantiate(Resources.Load<GameObject>("Player"), new Vector3(5, 1, 5), Quaternion.identity,
            go => { var v = go.GetComponent<PhotonView>(); v.ownerId = owner; v.viewID = owner * 1000 + 1; });
        var bob = Remote(1).transform.Find("MinimapIcon").GetComponent<UnityEngine.UI.Image>();
        var cy = Remote(2).transform.Find("MinimapIcon").GetComponent<UnityEngine.UI.Image>();
        Engine.Step();
        // A friend's minimap icon is green and other players' are grey; the next check shows that
        // one's own is white.
        Assert.Equal((Color.green, Color.grey), (bob.color, cy.color));
        Assert.Equal(Color.white, PlayerManager.instance.player.transform.Find("MinimapIcon").GetComponent<UnityEngine.UI.Image>().color);
    }
}
