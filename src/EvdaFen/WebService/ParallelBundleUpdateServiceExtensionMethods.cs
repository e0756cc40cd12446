namespace EvdaFen.WebService
{
	public static class ParallelBundleUpdateServiceExtensionMethods
	{
		/// <summary>
		/// Sets up the bundle update service for this launching handler and hands it over (handler.ParallelBundleUpdateService).
		/// bundleDirectory: where the bundles are kept, null for the secure documents folder (where the databases are
		/// looked for); cleanBundles: the stored bundles are deleted at setup and downloaded again.
		/// </summary>
		public static void ApplySettings(this IParallelBundleUpdateServiceLaunchingHandler handler, string updateServiceName, CheckForUpdateSettings settings, string bundleDirectory, bool cleanBundles)
		{
			var service = ParallelBundleUpdateService.Instance;
			service.Configure(updateServiceName, settings, bundleDirectory, cleanBundles);
			service.SetLaunchingHandler(handler);
			handler.ParallelBundleUpdateService = service;
		}
	}
}
