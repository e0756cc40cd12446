// Stand-in for the Google Analytics plug-in for Unity (not available for this build): the builder of an event hit.
using System.Collections.Generic;

public class EventHitBuilder
{
	private string _eventCategory = "";
	private string _eventAction = "";
	private string _eventLabel = "";
	private long _eventValue;
	private readonly Dictionary<int, string> _customMetrics = new Dictionary<int, string>();

	public EventHitBuilder SetEventCategory(string eventCategory) { _eventCategory = eventCategory; return this; }
	public EventHitBuilder SetEventAction(string eventAction) { _eventAction = eventAction; return this; }
	public EventHitBuilder SetEventLabel(string eventLabel) { _eventLabel = eventLabel; return this; }
	public EventHitBuilder SetEventValue(long eventValue) { _eventValue = eventValue; return this; }
	public EventHitBuilder SetCustomMetric(int metricNumber, string value) { _customMetrics[metricNumber] = value; return this; }

	public string GetEventCategory() { return _eventCategory; }
	public string GetEventAction() { return _eventAction; }
	public string GetEventLabel() { return _eventLabel; }
	public long GetEventValue() { return _eventValue; }
}
