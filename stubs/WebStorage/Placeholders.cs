// Part of the in-process stand-in for the WebStorage client library and its service:
// the library's other namespaces, which the app imports but takes nothing from; one marker type keeps each of them present.
namespace Com.Webstorage.Api.Type { public static class WebStorageTypeNamespace { } }
namespace Com.Webstorage.Api.OAuth { public static class WebStorageOAuthNamespace { } }
namespace Com.Webstorage.Api.SyncCommon { public static class WebStorageSyncCommonNamespace { } }
namespace Com.Webstorage.Api.Parser { public static class WebStorageParserNamespace { } }
namespace Com.Webstorage.Api.Http.Response { public static class WebStorageResponseNamespace { } }
namespace Com.AWS { public static class WebStorageAwsNamespace { } }
namespace AWS.Lib { public static class WebStorageAwsLibNamespace { } }
