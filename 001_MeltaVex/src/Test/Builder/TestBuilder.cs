/*
 * Internal generic builder interface whose Build method returns a T instance.
 */
namespace MeltaVex.Test.Builder {
	interface TestBuilder<T> {
		T Build();
	}
}
