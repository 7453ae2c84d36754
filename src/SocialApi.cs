/*
 * Holds the player's social identity and friend lists as static state shared by every caller, and
 * turns those lists into numbered key/value payloads. ConnectGameCenter resets the lists and
 * reloads them from the saved XML unless this is the first run. It then resolves the identity
 * synchronously: either a guest using the device identifier, or the stored user id and nick. Other
 * code reads the results through the static getters and replaces lists through the setters, so
 * each formatting method sees whatever was last assigned. Friend loading progress is tracked in
 * cargandoAmigos and amigosGameCenterCargados.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;

public class SocialApi : MonoBehaviour
{
    private static string nickSocial = string.Empty;
    private static string idSocial = string.Empty;
    private static string nickInvitado = "GUEST";
    /// <summary>
    /// Either authentication branch sets this; Starter polls it through GetAutenticado.
    /// </summary>
    private static bool autenticado = false;
    private static bool invitado = false;

    /// <summary>
    /// CargaDeAmigosTerminada clears this, and so does RomperBreakCargandoAmigos after ten seconds;
    /// it is read through IsCargandoAmigos.
    /// </summary>
    private static bool cargandoAmigos = false;

    /// <summary>
    /// GetFriendsAllFormatJson uses the keys as friend ids and the values as nicks; this stays null
    /// until ConnectGameCenter or SetFriends assigns it.
    /// </summary>
    private static Dictionary<string, string> friends;

    private static Dictionary<string, string> friendsConectados;

    private static Dictionary<string, string> friendsGC;

    private static Dictionary<string, string> friendsFacebook;
    private static Dictionary<string, string> friendsFacebookTodos;
    private static Dictionary<string, string> friendsFacebookIds;

    public static bool cargadaIdsFriendsFacebook = false;

    private static bool amigosGameCenterCargados = false;

    private static bool refrescarListadoAmigos = false;

    // Use this for initialization
    void Start()
    {
      
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void ConnectGameCenter()
    {
        autenticado = false;
        //Cargo de mi XML los amigos
        friends = new Dictionary<string, string>();
        friendsFacebook = new Dictionary<string, string>();
        // A first-run save has no friend lists to read, so friends and friendsFacebook stay empty
        // and friendsGC keeps its earlier value.
        if (!XMLManager.GetXMLCreadoPrimeraVez())
        {
            // The second argument picks which saved list is read: "-1", "0" and "1" fill friends,
            // friendsGC and friendsFacebook respectively.
            friends = XMLManager.LeerFriends(friends, "-1");
            friendsGC = XMLManager.LeerFriends(friends, "0");
            friendsFacebook = XMLManager.LeerFriends(friendsFacebook, "1");
        }

        // This runs synchronously, so the identity and autenticado are settled when
        // ConnectGameCenter returns.
        ProcessAuthenticationAndroid();
        return;
    }

    /// <summary>
    /// Resolves who the player is without any platform call. A saved GAME_INVITADO of "1" or a
    /// first-run save gives the guest nick with the device identifier as id; otherwise the id and
    /// nick stored in GameConfig are reused. Both branches set autenticado, but invitado is set
    /// only in the first-run branch.
    /// </summary>
    private void ProcessAuthenticationAndroid()
    {
        if (!XMLManager.GetXMLCreadoPrimeraVez())
        {
            autenticado = true;
            cargandoAmigos = false;

            if (GameConfig.GetValue((int)Tag.GameConfigType.GAME_INVITADO) == "1")
            {
                GameConfig.SetUsuario(
                                        SystemInfo.deviceUniqueIdentifier,
                                        nickInvitado,
                                        1
                );
                nickSocial = nickInvitado;
                idSocial = SystemInfo.deviceUniqueIdentifier;
            }
            else
            {
                GameConfig.SetUsuario(GameConfig.GetValue((int)Tag.GameConfigType.GAME_IDUSUARIO), GameConfig.GetNickUsuario());
                idSocial = GameConfig.GetValue((int)Tag.GameConfigType.GAME_IDUSUARIO);
                nickSocial = GameConfig.GetNickUsuario();
            }
        }
        else
        {
            invitado = true;
            autenticado = true;
            GameConfig.SetUsuario(
                                SystemInfo.deviceUniqueIdentifier,
                                nickInvitado,
                                1
            );
            idSocial = SystemInfo.deviceUniqueIdentifier;
            nickSocial = nickInvitado;
        }
        return;
    }

    public static bool GetAutenticado()
    {
        return autenticado;
    }
    public static bool GetInvitado()
    {
        return invitado;
    }

    public static bool GetAmigosGameCenterCargados()
    {
        return amigosGameCenterCargados;
    }

    public static void SetFriends(Dictionary<string, string> f)
    {
        friends = f;
    }

    public static Dictionary<string, string> GetFriends()
    {
        return friends;
    }

    public static void SetFriendsConectados(Dictionary<string, string> f)
    {
        friendsConectados = f;
    }

    public static Dictionary<string, string> GetFriendsConectados()
    {
        return friendsConectados;
    }

    public static void SetFriendsGC(Dictionary<string, string> f)
    {
        friendsGC = f;
    }

    public static Dictionary<string, string> GetFriendsGC()
    {
        return friendsGC;
    }

    /// <summary>
    /// Returns false rather than throwing when no connected list has been assigned yet.
    /// </summary>
    public static bool GetFriendConectado(string key)
    {
        if (friendsConectados != null)
        {
            return friendsConectados.ContainsKey(key);
        }
        else
        {
            return false;
        }
    }

    public static bool GetRefrescarListadoAmigos()
    {
        return refrescarListadoAmigos;
    }

    public static void SetRefrescarListadoAmigos(bool val)
    {
        refrescarListadoAmigos = val;
    }

    public static void SetFriendsFacebookTodos(Dictionary<string, string> f)
    {
        friendsFacebookTodos = f;
    }

    public static Dictionary<string, string> GetFriendsFacebookTodos()
    {
        return friendsFacebookTodos;
    }

    public static void SetFriendsFacebook(Dictionary<string, string> f)
    {
        friendsFacebook = f;
    }

    public static Dictionary<string, string> GetFriendsFacebook()
    {
        return friendsFacebook;
    }

    public static void SetFriendsFacebookIds(Dictionary<string, string> f)
    {
        friendsFacebookIds = f;
    }

    public static Dictionary<string, string> GetFriendsFacebookIds()
    {
        return friendsFacebookIds;
    }

    //////////////////////********FAKE
    public static Dictionary<string, string> GetFriendsFake(int cantidad)
    {
        Dictionary<string, string> friendsFake = new Dictionary<string, string>();
        // For cantidad 3 this yields "0"→"Fake Friend 0" through "2"→"Fake Friend 2"; a zero or
        // negative count gives an empty dictionary.
        for (int i = 0; i < cantidad; i++)
        {
            friendsFake.Add("" + i, "Fake Friend " + i);
        }
        return friendsFake;
    }

    public static Dictionary<string, string> GetFriendsAllFormatJson()
    {
        Dictionary<string, string> friendsFormatJson = new Dictionary<string, string>();
        int contEachFriend = 0;
        // Each friend becomes a numbered id/nick pair in enumeration order, e.g. {a: Ann, b: Bo}
        // gives id_friend0=a, nick_friend0=Ann, id_friend1=b, nick_friend1=Bo and
        // numfriends_real=2.
        foreach (KeyValuePair<string, string> friend in friends)
        {
            friendsFormatJson.Add("id_friend" + contEachFriend, friend.Key);
            friendsFormatJson.Add("nick_friend" + contEachFriend, friend.Value);
            contEachFriend++;
        }
        friendsFormatJson.Add("numfriends_real", contEachFriend + "");
        // numfriends counts the Game Center and Facebook lists rather than friends, so both must
        // be assigned before this call.
        friendsFormatJson.Add("numfriends", (friendsGC.Count + friendsFacebook.Count)+"");
        return friendsFormatJson;
    }

    public static Dictionary<string, string> GetFriendsFacebookFormatJson()
    {
        Dictionary<string, string> friendsFormatJson = new Dictionary<string, string>();
        int contEachFriend = 0;
        // Uses the same numbering as GetFriendsAllFormatJson, but numfriends here is the number of
        // pairs written.
        foreach (KeyValuePair<string, string> friend in friendsFacebookTodos)
        {
            friendsFormatJson.Add("id_friend" + contEachFriend, friend.Key);
            friendsFormatJson.Add("nick_friend" + contEachFriend, friend.Value);
            contEachFriend++;
        }
        friendsFormatJson.Add("numfriends", (contEachFriend)+"");
        return friendsFormatJson;
    }

    public static WWWForm GetFriendsFacebookFormatWWWForm()
    {
        // Builds the same fields as GetFriendsFacebookFormatJson, ready to be posted as a form.
        WWWForm form = new WWWForm();
        int contEachFriend = 0;
        foreach (KeyValuePair<string, string> friend in friendsFacebookTodos)
        {
            form.AddField("id_friend" + contEachFriend, friend.Key);
            form.AddField("nick_friend" + contEachFriend, friend.Value);
            contEachFriend++;
        }
        form.AddField("numfriends", (contEachFriend)+"");
        return form;
    }

    public static Dictionary<string, string> GetFriendsGameCenter()
    {
        Dictionary<string, string> friendsFormatJson = new Dictionary<string, string>();
        int contEachFriend = 0;
        // Reads Social.localUser.friends directly rather than the stored dictionaries; numfriends
        // is that array's length.
        foreach (IUserProfile friend in Social.localUser.friends)
        {
            friendsFormatJson.Add("id_friend" + contEachFriend, friend.id);
            friendsFormatJson.Add("nick_friend" + contEachFriend, friend.userName);

            contEachFriend++;
        }
        friendsFormatJson.Add("numfriends", Social.localUser.friends.Length + "");
        return friendsFormatJson;
    }

    public static Texture2D GetFriendImage(string id)
    {
        // Does a linear scan of the platform friends by id, logging every comparison, and returns
        // null when no id matches.
        foreach (IUserProfile friend in Social.localUser.friends)
        {
            Debug.Log(id + " " + friend.id);
            if (friend.id == id)
            {
                return friend.image;
            }
        }
        return null;
    }

    public void CargaAmigos(bool succes)
    {
        // Records the load result without clearing cargandoAmigos, unlike CargaDeAmigosTerminada.
        amigosGameCenterCargados = succes;
    }

    void CargaDeAmigosTerminada(bool succes)
    {
        cargandoAmigos = false;
        amigosGameCenterCargados = succes;
    }

    public static bool IsCargandoAmigos()
    {
        return cargandoAmigos;
    }

    /**SET Y GET**/
    public static string GetNickSocial()
    {
        return nickSocial;
    }
    public static string GetIdSocial()
    {
        return idSocial;
    }
    public static string GetNickInvitado()
    {
        return nickInvitado;
    }

    public static string GetFormatFaceFriendsFacebookIds()
    {
        string formatFriends = string.Empty;
        int cont = 0;
        // Joins the values with commas, adding one after every item but the last: values x, y, z
        // give "x,y,z", and an empty map gives an empty string.
        foreach (KeyValuePair<string, string> item in friendsFacebookIds)
        {
            cont++;
            formatFriends += item.Value;
            if (friendsFacebookIds.Count != cont)
            {
                formatFriends += ",";
            }
        }
        return formatFriends;
    }

    /// <summary>
    /// Coroutine fallback: once started with StartCoroutine, it clears cargandoAmigos after ten
    /// seconds whatever the load state, so a load that never reports back does not leave
    /// IsCargandoAmigos true.
    /// </summary>
    IEnumerator RomperBreakCargandoAmigos()
    {
        yield return new WaitForSeconds(10f);
        cargandoAmigos = false;
    }
}
