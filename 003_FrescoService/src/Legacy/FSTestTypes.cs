/*
 * Delegates and enums shared by test fixtures: bool test methods, manual or automatic kinds,
 * lifecycle states and outcomes.
 */
using System;
using FrescoService.Data;

namespace FrescoService.Legacy
{
	public delegate void TestStateEventHandler(FSTestState state);

	public delegate bool FSTestFunction();
	
	public enum FSTestType
	{
		Automatic,
		Manual
	}
	
	public enum FSTestState
	{
		Startup,
		Executing,
		Completed,
		Shutdown
	}

	public enum FSTestResult
	{
		None,
		Ignored,
		Passed,
		Failed,
		Exception
	}
}
