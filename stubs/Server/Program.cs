// Stands in for the store's REST back end: run with `dotnet run --project stubs/Server` (http://localhost:5080; --urls to change).
Server.StoreServer.Build(args).Run();
