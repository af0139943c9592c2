-- The external database that DBExternal reads and writes (PostgreSQL): the app's users and the
-- company. Queries are in Helpers/DBQuery.cs (DBQuery.External); rows map to Models/Users.cs and
-- Models/Companies.cs.
CREATE TABLE IF NOT EXISTS public.employees (
    id        serial PRIMARY KEY,
    "user"    varchar(25) NOT NULL,
    password  varchar(15) NOT NULL,
    type      integer NOT NULL DEFAULT 1,   -- UsersTypes: 0 Admin, 1 User
    "serial"  varchar(100),                 -- the bound device's serial, NULL when none is bound
    device    varchar(200),
    created   timestamp NOT NULL DEFAULT now(),
    updated   timestamp NOT NULL DEFAULT now(),
    linked    timestamp,
    checked   timestamp
);

CREATE TABLE IF NOT EXISTS public.company (
    company        varchar(100) NOT NULL,
    identification varchar(20),
    mail           varchar(100),
    address        varchar(200),
    latitude       double precision NOT NULL DEFAULT 0,
    longitude      double precision NOT NULL DEFAULT 0,
    phone          varchar(30),
    whatsapp       varchar(30),
    website        varchar(100)
);
