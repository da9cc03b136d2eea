/*
 * Plays a console take-away game where the player and the program take turns removing one or two
 * rings from a random pile, and whoever takes the last ring wins. Main redraws the pile with
 * rajzol after each move and picks who starts from the pile size modulo 3. The computer's move
 * always leaves a multiple of 3, so the program always takes the last ring. Rounds repeat while
 * the player answers "i".
 */
using System;
namespace Mindig_gep_nyer_valtozat
{
    class Program
    {
        //karika rajzolás
        public static void rajzol(int db)
        {
            // Only the ring line is yellow; switching back to gray afterwards keeps the later text
            // in the normal colour.
            Console.ForegroundColor = ConsoleColor.Yellow;
            for (int k = 0; k < db; k++) Console.Write("o");
            Console.WriteLine();
            Console.ForegroundColor = ConsoleColor.Gray;
        }
        static void Main(string[] args)
        {
            Random veletlen=new Random(); int num; bool ellenfel; string menu;string nev;
            //bevezetés és név kérés
            Console.SetCursorPosition(10, 8); Console.Write("Mocskosul okos progi vagyok, mindig én győzök!");
            Console.SetCursorPosition(10, 10); Console.Write("Kivel játszom? "); nev = Console.ReadLine();
            Console.SetCursorPosition(10, 12); Console.Write("OK " + nev + ", gombnyomásra kezdünk."); Console.ReadKey();
            //játék folytatása minidg optimálisan
            do
            {
                Console.Clear();
                // Next excludes its upper bound, so the pile holds 10 to 19 rings.
                num = veletlen.Next(10, 20); rajzol(num); //random szám és rajzolás
                Console.WriteLine("A játék " + num + " karikáról indul."); //random kimenet

                //beállítjuk hogy milyen számnál ki nyer
                if (num % 3 > 0) {ellenfel = true;Console.WriteLine("\nÉn kezdek."); }
                else {ellenfel = false;Console.WriteLine("\nTe kezdesz."); }
                //egymás utáni ciklus vagy lépünk mi vagy a gép
                while (num > 0)
                {
                    //gép lépése és tájékoztatás a lépésről
                    if (ellenfel == true)
                    {
                        // Taking num % 3 leaves a multiple of 3: for example, 14 gives 2 and
                        // leaves 12. The player's 1 or 2 then makes the remainder nonzero again,
                        // so this move is never zero and it reaches 0.
                        Console.WriteLine("Az én lépesem: " + ( num % 3));
                        num -= (num % 3);
                    }
                    //felhasználó lépése és tájékoztatás róla
                    else
                    {
                        // Asks again until the input is exactly "1" or "2", so the int.Parse below
                        // always succeeds.
                        do { Console.Write(nev + " lépese: "); menu=Console.ReadLine(); if (menu != "1" && menu != "2") Console.WriteLine("Helytelen lépés! (1/2)"); } while (menu != "1" && menu != "2");

                        num -= int.Parse(menu);
                    }
                    Console.WriteLine("\n" + num + " karika maradt.");
                    rajzol(num);
                    ellenfel = !ellenfel;
                }
                Console.ForegroundColor = ConsoleColor.Red;
                // Printed without a check because the modulo-3 strategy makes the computer's move
                // the last one.
                Console.WriteLine("Nyertem, bocsi.\n");
                Console.ForegroundColor = ConsoleColor.Gray;
                Console.Write("Új játék? (i)"); menu = Console.ReadLine();
                //ha akar --> újra elvégzés
            } while (menu == "i");
            
        }
    }
}
