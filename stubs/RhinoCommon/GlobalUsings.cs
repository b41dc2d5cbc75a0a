// Plain stand-in for the Rhino host API: the usings every stand-in file shares.
global using System;
global using System.Collections.Generic;
global using System.Linq;
global using System.Drawing;
