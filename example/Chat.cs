// Chat and friends, voice and talk: ChatMan's chat panel (message field, send and hack buttons, chat sound and
// voice toggles, the list the entries go into) and its chat entry prefab, the talk panel (TalkMan and its canvas).
// The buttons that call GameManager (closing the panels) are wired in WireLevelChat, once GameManager exists.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>The chat entry prefab ChatMan clones for each message.</summary>
    public static GameObject ChatItemPrefab { get; private set; }
    static GameObject chatCanvas, talkCanvas;

    static partial void RegisterChatPrefabs()
    {
        // one chat entry: the sender's name, the message and the icon button that toggles the sender as a friend
        // (ChatMan finds the name as the icon's sibling "txtPlayer")
        ChatItemPrefab = Engine.BuildPrefab("ChatItem", root =>
        {
            var item = root.AddComponent<UI_ChatItem>();
            item.playerName = Label("txtPlayer", root.transform);
            item.chatMessage = Label("txtMessage", root.transform);
            item.icon = Button("icon", root.transform, null, null).GetComponent<Image>();
        });
    }

    static partial void BuildLevelChat()
    {
        var chat = ChatMan.instance;
        chatCanvas = chat.ChatCanvas = Make("ChatCanvas");
        var t = chatCanvas.transform;
        chat.txtMyChat = Field("txtMyChat", t);
        Button("BtnSend", t, chat, "processBtn", "BtnSend");
        Button("BtnHack", t, chat, "processBtn", "BtnHack");
        chat.chatSound = Toggle("chatSound", t, true);
        chat.voiceToggle = Toggle("voiceToggle", t);
        chat.voiceToggle.onValueChanged.AddPersistentListener(chat, "OnVoiceChatToggle");
        chat.ChatContainer = Make("ChatList", t);
        chat.chatContainer = chat.ChatContainer.transform;
        chat.chatItemPrefab = ChatItemPrefab;

        // the talk panel (a soundboard offer), opened from the chat panel
        var talk = Make<TalkMan>("TalkMan");
        talkCanvas = talk.TalkCanvas = Make("TalkCanvas");
        Label("txtTalk", talkCanvas.transform, "Soundboard: talk with sounds. Want it?");
        Button("BtnTalkOpen", t, talk, "openTalk");
    }

    static partial void WireLevelChat(GameManager gm)
    {
        Button("BtnCloseChat", chatCanvas.transform, gm, "tapUIbutton", "BtnCloseChat");
        Button("BtnTalkClose", talkCanvas.transform, gm, "tapUIbutton", "BtnTalkClose");
        Button("BtnSendEmail", talkCanvas.transform, gm, "tapUIbutton", "BtnSendEmail");
    }
}
