/*
 * Shows chat as a fixed number of rows in one UI Text. Messages are styled per ChatType with
 * rich-text colour tags and can be sent to every client or to one player via the Rpc_addNetMsg
 * RPC. Each added line rebuilds the whole text from the retained messages.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using UnityEngine.UI;
using LitJson;

[System.Serializable]
public class ChatStyle
{
    public Color nameColor;
    public Color msgColor;
}

public class ChatManager : SerializedMonoBehaviour
{
    [SerializeField] Text txt_chat;
    [SerializeField] Dictionary<ChatType, ChatStyle> styles;

    Transform tr;
    [SerializeField] int rowCnt = 5;
    List<string> msgs;


    public static ChatManager ins;
    private void Awake()
    {
        ins = this;

        tr = transform;
        if (txt_chat == null)
        {
            txt_chat = tr.Find("txt_chat").GetComponent<Text>();
        }
        txt_chat.text = string.Empty;

        msgs = new List<string>();
    }

    public void AddMsg(string _name, string _msg, ChatType _chatType)
    {
        // The indexer throws if styles has no entry for _chatType.
        var style = styles[_chatType];
        switch (_chatType)
        {
            case ChatType.System:
                AddMsg(_name, style.nameColor, _msg, style.msgColor);
                break;
            default:
                AddMsg(_name, style.nameColor, _msg, style.msgColor);
                break;
        }
    }

    public void AddMsg(string _name, Color32 nameColor, string _msg, Color32 msgColor)
    {
        // Wraps each part in a rich-text color tag, adding ff after ToHex's output.
        _name = "<color=#" + nameColor.ToHex() + "ff>" + _name + "</color>";
        _msg = "<color=#" + msgColor.ToHex() + "ff>" + _msg + "</color>";

        AddMsg(_name, _msg);
    }

    public void AddMsg(string name, string _msg)
    {

        string newMsg = name + " : " + _msg;
        msgs.Add(newMsg);

        // Keeps only the newest rowCnt lines. With rowCnt 5, adding a sixth message drops the
        // oldest.
        if (msgs.Count > rowCnt)
        {
            msgs.RemoveAt(0);
        }

        txt_chat.text = string.Empty;
        // Lines are joined with newlines, and the first line has no leading newline.
        for (int i = 0; i < msgs.Count; i++)
        {
            if (i == 0)
            {
                txt_chat.text += msgs[i];
            }
            else
                txt_chat.text += "\n" + msgs[i];
        }
    }
    public void AddNetMsg(string _name, string _msg, ChatType _chatType, PhotonPlayer _to = null)
    {
        // A null _to broadcasts to all clients, otherwise only _to receives it. The ChatType is
        // sent as an int.
        if (_to == null)
            GameManager.ins.pView.RPC("Rpc_addNetMsg", PhotonTargets.All, _name, _msg, (int)_chatType);
        else
            GameManager.ins.pView.RPC("Rpc_addNetMsg", _to, _name, _msg, (int)_chatType);
    }

    public void OnEndEdit(string _msg)
    {
        // Sends the submitted text under the local user's nick as ChatType.All to every client.
        GameManager.ins.pView.RPC("Rpc_addNetMsg", PhotonTargets.All, User.ins.csd.nick, _msg, (int)ChatType.All);
    }
}
