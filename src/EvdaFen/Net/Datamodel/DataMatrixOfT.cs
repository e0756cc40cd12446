/*
 * Generic DataMatrix subtype that adds only the row type parameter TDMRow.
 */
namespace EvdaFen.Net.Datamodel
{
	public class DataMatrix<TDMRow>: DataMatrix {

	}
}
