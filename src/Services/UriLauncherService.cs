/*
 * Opens a URI through the Open extension, unescaping it unless the caller passes false.
 */
using System;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Extensions;

namespace EvteTo.Horizon.Client.Models.Services {
  public class UriLauncherService : IUriLauncherService {
    public void Launch ( Uri uri, bool unescape = true ) => uri.Open( unescape );
  }
}
