-- Seed rows for a local run of the external database: an admin, a plain user and one company.
TRUNCATE public.employees RESTART IDENTITY;
TRUNCATE public.company;

INSERT INTO public.employees ("user", password, type) VALUES
    ('admin', 'Admin1!', 0),
    ('usuario', 'Usuario1!', 1);

INSERT INTO public.company (company, identification, mail, address, latitude, longitude, phone, whatsapp, website) VALUES
    ('Analitico S.A.', '30-71234567-8', 'info@analitico.example', 'Av. Corrientes 1234, Buenos Aires',
     -34.6037, -58.3816, '+54 11 4000-0000', '+54 9 11 5000-0000', 'https://analitico.example');
