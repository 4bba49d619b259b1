using System;
using System.Runtime.InteropServices;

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
}
