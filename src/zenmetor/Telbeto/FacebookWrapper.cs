/*
 * Facebook session contract: read the auth, id, name and status, log in with a bool callback, or
 * log out.
 */
using System;
namespace zenmetor.Telbeto {
    public interface FacebookWrapper
    {
        string auth { get; }
        
        string id { get; }
        
        string name { get; }
        
        FacebookStatus status { get; }
        
        
        void Login(Action<bool> onFacebookLoggedIn);
        
        void Logout();
        
    }
}
