// Stand-in for the Bank3D payment gateway, an outside server: written from what CoreBank3DPaymentService
// sends and reads. It issues bearer tokens, takes payment batches and works out each item's status itself.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;

var builder = WebApplication.CreateBuilder(args);
// Answers keep the gateway's PascalCase names.
builder.Services.ConfigureHttpJsonOptions(options => options.SerializerOptions.PropertyNamingPolicy = null);
var app = builder.Build();
var tokens = new ConcurrentDictionary<string, DateTime>();
var batches = new ConcurrentDictionary<long, JsonElement>();
long lastId = 0;

bool Authorized(HttpRequest request)
{
    var header = request.Headers.Authorization.ToString();
    return header.StartsWith("Bearer ") && tokens.TryGetValue(header.Substring(7), out var expiry) && expiry > DateTime.Now;
}

object Items(JsonElement batch, Func<JsonElement, string> status) => new
{
    Id = batch.GetProperty("Id").GetInt64(),
    BatchRef = batch.GetProperty("BatchRef").GetString(),
    Items = batch.GetProperty("Items").EnumerateArray().Select((item, index) => (item, index, code: status(item))).Select(x => new
    {
        ItemRef = x.item.GetProperty("ItemRef").GetString(),
        Id = batch.GetProperty("Id").GetInt64() * 1000 + x.index,
        Status = new { Code = x.code, Description = x.code.ToLowerInvariant() }
    })
};

// PAID for a positive amount to a ten-digit account with a bank code, FAILED otherwise.
string Outcome(JsonElement item) =>
    item.GetProperty("Amount").GetDecimal() > 0
    && Regex.IsMatch(item.GetProperty("AccountNumber").GetString() ?? "", "^[0-9]{10}$")
    && !string.IsNullOrEmpty(item.GetProperty("BankCode").GetString()) ? "PAID" : "FAILED";

app.MapPost("/api/token", (JsonElement credentials) =>
{
    if (string.IsNullOrEmpty(credentials.GetProperty("ClientID").GetString()) || string.IsNullOrEmpty(credentials.GetProperty("ClientSecret").GetString()))
    {
        return Results.Unauthorized();
    }
    var expiry = credentials.GetProperty("Expiry").GetInt32();
    var token = Guid.NewGuid().ToString("N");
    tokens[token] = DateTime.Now.AddMinutes(expiry);
    return Results.Ok(new { Token = token, Expiry = expiry });
});

app.MapPost("/api/payments", (HttpRequest request, JsonElement batch) =>
{
    if (!Authorized(request)) return Results.Unauthorized();
    var id = System.Threading.Interlocked.Increment(ref lastId);
    var stored = JsonSerializer.SerializeToElement(new Dictionary<string, object>
    {
        ["Id"] = id, ["BatchRef"] = batch.GetProperty("BatchRef").GetString(), ["Items"] = batch.GetProperty("Items")
    });
    batches[id] = stored;
    return Results.Ok(Items(stored, item => "PENDING"));
});

app.MapGet("/api/payments/{id:long}/status", (HttpRequest request, long id) =>
{
    if (!Authorized(request)) return Results.Unauthorized();
    return batches.TryGetValue(id, out var batch) ? Results.Ok(Items(batch, Outcome)) : Results.NotFound();
});

app.Run("http://127.0.0.1:5005");
