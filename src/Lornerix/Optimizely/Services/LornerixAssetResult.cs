/*
 * Describes the outcome of storing an asset, with camelCase JSON names for System.Text.Json. Also
 * defines an exception that carries a numeric status code alongside its message and optional inner
 * exception.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using System.Text.Json;
using Microsoft.AspNetCore.Http;
using Lornerix.Optimizely.Models;

namespace Lornerix.Optimizely.Services;
public class LornerixAssetResult
{
    [System.Text.Json.Serialization.JsonPropertyName("fileUrl")]  public string FileUrl { get; set; }
    [System.Text.Json.Serialization.JsonPropertyName("fileId")]   public int? FileId { get; set; }
    [System.Text.Json.Serialization.JsonPropertyName("contentId")]public string ContentId { get; set; }
    [System.Text.Json.Serialization.JsonPropertyName("permanentLink")] public string PermanentLink { get; set; }
    [System.Text.Json.Serialization.JsonPropertyName("cdn")]      public LornerixCdnInfo Cdn { get; set; }

    /// <summary>
    /// Defaults to "upload", so a result built or deserialized without a source still reports that
    /// value; an explicit JSON null replaces it with null.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("source")]   public string Source { get; set; } = "upload";
}

public class LornerixAssetException : Exception
{
    public int StatusCode { get; }
    /// <summary>
    /// Because inner defaults to null, callers can throw this without an underlying exception;
    /// StatusCode is fixed once the exception is constructed.
    /// </summary>
    public LornerixAssetException(int statusCode, string message, Exception inner = null)
        : base(message, inner)
    {
        StatusCode = statusCode;
    }
}
