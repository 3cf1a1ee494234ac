/*
 * Sets up the web host with MVC controllers and views, SignalR, and an SQLite context read from
 * the DefaultConnection string, makes the database if it is missing, then maps routes and the hub
 * and runs.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using WaitApp.Remote.Service.Data;
using WaitApp.Remote.Service.Messaging;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddControllersWithViews();
builder.Services.AddSignalR();
builder.Services.AddDbContext<ApplicationDbContext>(options =>
    options.UseSqlite(builder.Configuration.GetConnectionString("DefaultConnection")));

var app = builder.Build();
// A scope is needed to resolve the scoped context. EnsureCreated builds the schema only when the
// database does not exist and applies no migrations.
using (var scope = app.Services.CreateScope())
    scope.ServiceProvider.GetRequiredService<ApplicationDbContext>().Database.EnsureCreated();

app.MapControllerRoute("default", "{controller=Videos}/{action=Index}/{id?}");
app.MapHub<VideoControlMessageHub>("/videoControlMessageHub");
app.Run();
