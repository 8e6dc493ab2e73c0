/*
 * Callback delegate types that report an async method's success flag or its exception.
 */
using System;

namespace MILAVEX.CaseDesigner.Core;

public delegate void OnAsyncMethodFinished(bool success);
public delegate void OnAsyncMethodFailedWithException(Exception ex);
