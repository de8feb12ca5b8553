/*
 * Declares an empty class with a parameterless constructor that does nothing.
 */
namespace FenbeTec {
    public class AppConfig {
        public AppConfig() {
        }
    }
}
