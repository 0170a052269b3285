library ieee;
use ieee.std_logic_1164.all;
entity and2 is
  port (a, b : in std_logic;
        y : out std_logic);
end entity and2;
