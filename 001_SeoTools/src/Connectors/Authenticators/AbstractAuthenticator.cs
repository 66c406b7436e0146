/*
 * Defines what every authenticator must do: report whether it is signed in, sign in, sign out, and
 * add its credentials to a request model.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace SeoTools.Connectors.Authenticators
{
  public abstract class AbstractAuthenticator
  {
    public abstract bool IsAuthenticated();
    public abstract Task Login(CancellationTokenSource cancellationTokenSource);
    public abstract void Logout();
    public abstract Task AppendToModel(Dictionary<string, object> model);
  }
}
