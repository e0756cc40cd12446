/*
 * Extends MvxRequestedBy with a settable Context object and a CallBack taking an object, for
 * callers to fill in.
 */
using System;

using Cirrious.MvvmCross.ViewModels;

namespace EvdaFen.MvvmCross.ViewModels
{
	public class RequestedBy : MvxRequestedBy
	{
		public RequestedBy ()
		{
		}
		
		public object Context { get; set; }
		
		public Action<object> CallBack { get; set; }
	}
}
