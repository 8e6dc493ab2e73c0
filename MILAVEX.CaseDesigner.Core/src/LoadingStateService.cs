/*
 * Counts nested loading requests on a stack and mirrors that count onto the attached view models.
 * StartLoading pushes a request, StopLoading pops one and ForceStopLoading clears them all. After
 * each call, every attached view model is set loading while any request remains and is reset
 * otherwise.
 */
using System.Collections.Concurrent;

namespace MILAVEX.CaseDesigner.Core;

public class LoadingStateService : ILoadingStateService
{
    private readonly HashSet<ILoadingStateImplementor> _attachedVmList = new HashSet<ILoadingStateImplementor>();
    private readonly ConcurrentStack<bool> _loadingRequests = new ConcurrentStack<bool>();


    public static bool EnableDebugWriteLine { get; set; } = false;

    public void AttachVm(ILoadingStateImplementor vm)
    {
        // A view model attached later keeps its state until the next start or stop.
        _attachedVmList.Add(vm);
    }

    private void UpdateLoadingState()
    {
        foreach (ILoadingStateImplementor attachedVm in _attachedVmList)
        {
            // Two starts and one stop leave one request, so view models stay loading until the
            // second stop.
            if(_loadingRequests.IsEmpty)
            {
                attachedVm.ResetLoadingState();
                continue;
            }

            attachedVm.SetLoadingState();
        }
    }
    public void StartLoading()
    {
        _loadingRequests.Push(true);

        DebugWriteLine($"*** Start Loading ({_loadingRequests.Count})");

        UpdateLoadingState();
    }

    public void StopLoading()
    {
        // A stop with nothing pending changes no count but still refreshes the view models.
        if (_loadingRequests.TryPop(out _))
        {
            DebugWriteLine($"*** Stop Loading ({_loadingRequests.Count})"); 

        }
        else
        {
            DebugWriteLine("*** Pop failed");
        }

        UpdateLoadingState();

    }


    public void ForceStopLoading()
    {
        _loadingRequests.Clear();

        DebugWriteLine($"*** Force Stop Loading");

        UpdateLoadingState();
    }


    #region private methodes

    
    private void DebugWriteLine(string message)
    {
        _ = EnableDebugWriteLine;
    }

    #endregion

}
