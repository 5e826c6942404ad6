/*
 * Builds and runs the web host. It sets up controllers with cycle-tolerant JSON, Swagger in
 * development, IdFleetDbContext on the conexionQUASATRA connection string, and a CORS policy
 * allowing any origin, header and method, then listens on ports 5000 and 5001 and one configured
 * URL.
 */
using APItablet.Models;
using Microsoft.EntityFrameworkCore;
using System.Text.Json.Serialization;

var builder = WebApplication.CreateBuilder(args);
// IgnoreCycles writes null for a reference that is already being serialized, instead of throwing
// on the loop.
builder.Services.AddControllers().AddJsonOptions(opt =>
    { opt.JsonSerializerOptions.ReferenceHandler = ReferenceHandler.IgnoreCycles; });

builder.Services.AddEndpointsApiExplorer();
builder.Services.AddSwaggerGen();

builder.Services.AddDbContext<IdFleetDbContext>(opt => 
    opt.UseSqlServer(builder.Configuration.GetConnectionString("conexionQUASATRA")));

var misReglasCors = "ReglasCors";

builder.Services.AddCors(options =>
            {
                options.AddPolicy(name: misReglasCors,
                    policy =>
                    {
                        policy.AllowAnyOrigin()
                        .AllowAnyHeader()
                        .AllowAnyMethod();
                    });
            });


var app = builder.Build();

if (app.Environment.IsDevelopment())
{
    app.UseSwagger();
    app.UseSwaggerUI();
    app.UseDeveloperExceptionPage();
}
else
{
    app.UseHttpsRedirection();
}

app.UseCors(misReglasCors);

app.UseAuthorization();

app.UseRouting();

app.MapControllers();

app.Urls.Add("http://0.0.0.0:5000");
app.Urls.Add("http://0.0.0.0:5001");
// The UrlAdicional setting must be present, because the ! operator only silences the compiler's
// null warning.
app.Urls.Add(builder.Configuration["UrlAdicional"]!);

app.Run();
