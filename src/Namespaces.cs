// Namespaces that the pages import and that hold nothing else in this source.
namespace FenbeTec.ViewModel { internal static class ViewModelNamespace { } }
namespace FenbeTec.Helpers { internal static class HelpersNamespace { } }
namespace FenbeTec.UserStorage { internal static class UserStorageNamespace { } }
namespace FenbeTec.Models.DataModel { internal static class DataModelNamespace { } }
namespace FenbeTec.ViewModels.DataService { internal static class DataServiceNamespace { } }
