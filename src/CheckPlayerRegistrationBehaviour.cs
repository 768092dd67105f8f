/*
 * On enable, when checkOnEnable is set, posts the device's unique identifier to the selected
 * server and reads a player record back from the response. A response that deserializes to a
 * player fills the login label and follows gotoPlayerOk. A missing response or a failed
 * deserialization follows gotoPlayerKo. The result is kept in a static field, so other code can
 * read the last player through the class.
 */
using System;
using BestHTTP;
using UnityEngine;

public class CheckPlayerRegistrationBehaviour : MonoBehaviour
{
    /// <summary>
    /// Chooses which address ApplicationServers.GetServer returns for the request.
    /// </summary>
    public ApplicationServers.Servers serverAdress;

    public UILabel playerlogin;

    public GotoNextBehaviour gotoPlayerOk;
    public GotoNextBehaviour gotoPlayerKo;

    public bool checkOnEnable = true;

    // Use this for initialization
    private void Start()
    {
    }

    private void OnEnable()
    {
        if (checkOnEnable) CheckRegisterPlayer();
    }

    // Update is called once per frame
    private void Update()
    {
    }

    

    private void CheckRegisterPlayer()
    {
        HTTPRequest request = new HTTPRequest(new Uri(ApplicationServers.GetServer(serverAdress)), HTTPMethods.Post, OnHttpFinished);
        // Cache disabled so every check reaches the server.
        request.DisableCache = true;
        // The device identifier is sent under the form field name "plateform".
        request.AddField("plateform", SystemInfo.deviceUniqueIdentifier);
        request.Send();
    }


    /// <summary>
    /// Shared by all instances and overwritten by every response, so a response that fails to
    /// deserialize sets it back to null.
    /// </summary>
    public static playerInfo player = null;

    private void OnHttpFinished(HTTPRequest req, HTTPResponse resp)
    {
        // A null response means a transport failure, whose reason is in req.Exception, or a timeout
        // or an abort, which give no Exception.
        if (resp == null)
        {
            Debug.Log("Check Registration error " + (req.Exception != null ? req.Exception.Message : "no response"));
            if (gotoPlayerKo != null) gotoPlayerKo.Next();
            return;
        }
        Debug.Log("Response");
        Debug.Log(resp.DataAsText);
        // The body is deserialized whatever its content; a null result routes to gotoPlayerKo
        // below.
        player = ApplicationDataManager.deserialize<playerInfo>(resp.DataAsText);

        if (player != null)
        {
            SetPlayerInfoUi();
            if (gotoPlayerOk != null) gotoPlayerOk.Next();
        }
        else
        {
            if (gotoPlayerKo != null) gotoPlayerKo.Next();
        }
    }

    private void SetPlayerInfoUi()
    {
        if (playerlogin != null)
        {
            // player is not null here, because this method only runs after the null check in
            // OnHttpFinished.
            playerlogin.text = player.login;
        }
    }
}


/// <summary>
/// The XML attributes map this class to a "Player" element and each field to the element named
/// beside it.
/// </summary>
[Serializable]
[System.Xml.Serialization.XmlTypeAttribute("Player")]
public class playerInfo
{
    [System.Xml.Serialization.XmlElementAttribute("Id")]
    public int id = -1;

    [System.Xml.Serialization.XmlElementAttribute("Login")]
    public string login = String.Empty;
    
    [System.Xml.Serialization.XmlElementAttribute("MailAddress")]
    public string mail= String.Empty;

    [System.Xml.Serialization.XmlElementAttribute("Gender")]
    public string gender;

    [System.Xml.Serialization.XmlElementAttribute("FamilyName")]
    public string familyName = String.Empty;

    [System.Xml.Serialization.XmlElementAttribute("FirstName")]
    public string firstName= String.Empty;

    [System.Xml.Serialization.XmlElementAttribute("PhoneNumber")]
    public string phoneNumber = String.Empty;

    [System.Xml.Serialization.XmlElementAttribute("BirthDay")]
    public string birthDay;

    [System.Xml.Serialization.XmlElementAttribute("Created")]
    public string created;


    public playerInfo()
    {
        
    }

    /// <summary>
    /// Copies every field of data; data must not be null.
    /// </summary>
    public playerInfo(playerInfo data)
    {
        id = data.id;
        login = data.login;
        mail = data.mail;
        gender = data.gender;
        familyName = data.familyName;
        firstName = data.firstName;
        phoneNumber = data.phoneNumber;
        birthDay = data.birthDay;
        created = data.created;
    }
   
}
