/*
 * Base for the shared-screen root objects on the server. It loads a config file's text once and,
 * when a client connects, sends that client the text and then a state snapshot.
 */
using UnityEngine;
using System.IO;
using System.Xml.Serialization;
using Holoville.HOTween;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class SharedScreenRootBase : Base
{
    string m_configFileContents = string.Empty;

    public SharedScreenRootBase() {}

    public override void Awake()
    {
        base.Awake();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    /// <summary>
    /// Resets the scene's video screen if there is one; subclasses may override this.
    /// </summary>
    public virtual void ResetSharedScreen()
    {
        VideoScreen videoScreen = FindObjectOfType(typeof(VideoScreen)) as VideoScreen;
        if (videoScreen != null)
        {
            videoScreen.ResetVideoScreen();
        }
    }

    protected bool LoadConfigFile(string filename)
    {
        // Resolved against the working directory, except in the macOS player, where
        // Application.dataPath is the bundle's Contents folder and ../../ reaches the folder
        // holding the app.
        string path = Path.GetFullPath(".") + "/" + filename;
        if (Application.platform == RuntimePlatform.OSXPlayer)
        {
            path = Application.dataPath + "/../../" + filename;
        }

        Debug.Log("Looking for config file @" + path + ".....");

        if (File.Exists(path))
        {
            m_configFileContents = File.ReadAllText(path);
            return true;
        }

        Debug.Log("Could not find config file @" + path + ".....");
        return false;
    }

    /// <summary>
    /// If no config was loaded, an empty string is sent before the state snapshot.
    /// </summary>
    public void ClientJustConnected(NetworkPlayer player)
    {
        NetworkManager.Instance.ServerToClient_SendConfig(player, m_configFileContents);

		SharedScreenManager.Instance.LastConnectedClient = player;

        SharedScreenManager.Instance.StateChangedOnServer(player);
    }
} // SharedScreenRootBase
