// Stand-in for the phone: runs the app and takes the user's commands, one a line, from standard
// input. Usage: dotnet run --project stubs/Phone [-- --platform iOS]
using System;
using IxvoVel.Phone;

var platform = "Android";
for (int i = 0; i + 1 < args.Length; i++)
    if (args[i] == "--platform")
        platform = args[i + 1];

var phone = new Phone(platform);
Console.Write(phone.Run(""));
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
    Console.WriteLine("> " + line);
    Console.Write(phone.Run(line));
}
phone.Dispose();
