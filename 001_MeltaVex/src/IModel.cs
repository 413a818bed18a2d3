/*
 * Contract for persisted models: an Id, plus save, revert and a delete that returns a bool.
 */
namespace MeltaVex {
	public interface IModel {
		int Id { get; set; }
		void Save();
		void Revert();
		bool Delete();
		string ToString();
	}
}
