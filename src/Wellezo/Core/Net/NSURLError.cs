/*
 * Names the negative integer error codes of the URL loading system, so a native code casts
 * straight to a member; a code not listed still casts but has no name, and ToString gives the
 * number.
 */
namespace Wellezo.Core.Net
{
    /// <summary>
    /// Error codes as per https://developer.apple.com/library/ios/documentation/Cocoa/Reference/Foundation/Miscellaneous/Foundation_Constants/#//apple_ref/doc/constant_group/URL_Loading_System_Error_Codes
    /// </summary>
    public enum NSURLError
    {
        /// <summary>
        /// Unknown is -1; zero has no member, so default(NSURLError) has no name either.
        /// </summary>
        NSURLErrorUnknown                       = -1,
        /// <summary>
        /// Cancellation stands apart from the failure ranges at -999.
        /// </summary>
        NSURLErrorCancelled                     = -999,
        /// <summary>
        /// Codes -1000 to -1014 cover URL, host, connection, redirect and response failures; values
        /// are explicit, so reordering members changes nothing.
        /// </summary>
        NSURLErrorBadURL                        = -1000,
        NSURLErrorTimedOut                      = -1001,
        NSURLErrorUnsupportedURL                = -1002,
        NSURLErrorCannotFindHost                = -1003,
        NSURLErrorCannotConnectToHost           = -1004,
        NSURLErrorNetworkConnectionLost         = -1005,
        NSURLErrorDNSLookupFailed               = -1006,
        NSURLErrorHTTPTooManyRedirects          = -1007,
        NSURLErrorResourceUnavailable           = -1008,
        NSURLErrorNotConnectedToInternet        = -1009,
        NSURLErrorRedirectToNonExistentLocation = -1010,
        NSURLErrorBadServerResponse             = -1011,
        NSURLErrorUserCancelledAuthentication   = -1012,
        NSURLErrorUserAuthenticationRequired    = -1013,
        NSURLErrorZeroByteResource              = -1014,
        /// <summary>
        /// The -1100 range covers reading local files.
        /// </summary>
        NSURLErrorFileDoesNotExist              = -1100,
        NSURLErrorFileIsDirectory               = -1101,
        NSURLErrorNoPermissionsToReadFile       = -1102,
        /// <summary>
        /// The -1200 range covers secure connection and certificate failures.
        /// </summary>
        NSURLErrorSecureConnectionFailed        = -1200,
        NSURLErrorServerCertificateHasBadDate   = -1201,
        NSURLErrorServerCertificateUntrusted    = -1202,
        NSURLErrorServerCertificateHasUnknownRoot = -1203,
        NSURLErrorServerCertificateNotYetValid  = -1204,
        NSURLErrorClientCertificateRejected     = -1205,
        /// <summary>
        /// -2000 stands alone between the certificate and file-write ranges.
        /// </summary>
        NSURLErrorCannotLoadFromNetwork         = -2000,
        /// <summary>
        /// The -3000 range covers writing download files and decoding them.
        /// </summary>
        NSURLErrorCannotCreateFile              = -3000,
        NSURLErrorCannotOpenFile                = -3001,
        NSURLErrorCannotCloseFile               = -3002,
        NSURLErrorCannotWriteToFile             = -3003,
        NSURLErrorCannotRemoveFile              = -3004,
        NSURLErrorCannotMoveFile                = -3005,
        NSURLErrorDownloadDecodingFailedMidStream = -3006,
        NSURLErrorDownloadDecodingFailedToComplete = -3007
    }
}
