/*
 * Kinds of structure: storage, serving spot, bus and facility.
 */
namespace BrineTor.Models
{
	public enum StructureType
	{
		storage,
		serving_spot,
		bus,
		Facility,
	}
}
