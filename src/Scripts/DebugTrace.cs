/*
 * Routes MvvmCross trace output to EvdaFenDebugTrace. Each overload casts MvxTraceLevel to
 * EvdaFenDebugTraceLevel by numeric value, so the two enums must keep matching values for levels
 * to map correctly.
 */
using System;
using Cirrious.CrossCore.Platform;
using EvdaFen;

public class DebugTrace : IMvxTrace
{
	public void Trace (MvxTraceLevel level, string tag, Func<string> message)
	{
		EvdaFenDebugTrace.Trace ((EvdaFenDebugTraceLevel)level, tag, message);
	}

	public void Trace (MvxTraceLevel level, string tag, string message)
	{
		EvdaFenDebugTrace.Trace ((EvdaFenDebugTraceLevel)level, tag, message);
	}

    public void Trace(MvxTraceLevel level, string tag, string message, params object[] args)
    {
        EvdaFenDebugTrace.Trace((EvdaFenDebugTraceLevel)level, tag, message, args);
    }
}
