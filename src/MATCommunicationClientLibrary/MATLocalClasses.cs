/*
 * Holds plain data: MATAutoLoginData keeps credentials, status and retry bookkeeping for automatic
 * login, and MATLogoffData extracts a logoff notification's code.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml;

namespace MATCommunicationClientLibrary
{
  [ComVisible(false)]
  class MATAutoLoginData
  {
    public bool connectionActive = false;
    public bool enableAutologin = false;
    public string userName = null;
    public string password = null;
    public String xmlInputData = null;
    public int status = 1;
    public int autoLoginRetries = 0;
    public DateTime lastAutologinTime = DateTime.MinValue;
    public bool loggedIn = false;

  }

  /// <summary>
  /// Logoff notification: the code attribute of its MATLOGOFF element
  /// </summary>
  [ComVisible(false)]
  class MATLogoffData
  {
    public int code = 0;

    public MATLogoffData(String xmlData)
    {
      XmlDocument xmlDoc = new XmlDocument();
      xmlDoc.LoadXml(xmlData);
      // Reads the code attribute of the root element, whatever that element is named. A missing or
      // non-numeric attribute makes Int32.Parse throw, so construction fails rather than leaving
      // code at 0.
      code = Int32.Parse(xmlDoc.DocumentElement.GetAttribute("code"));
    }
  }
}
