-- A platform database (iCheck's IC_Desarrollo, iGestion's IG_Desarrollo) as the vendor's API stand-in
-- reaches it: PostgreSQL in place of SQL Server, where DBQuery.Platform.GetKey() runs as written.
-- The support key is given as the psql variable "key".
CREATE TABLE IF NOT EXISTS usuarios (
    cod_usuario varchar(50) PRIMARY KEY,
    password    varchar(50) NOT NULL
);
TRUNCATE usuarios;
INSERT INTO usuarios (cod_usuario, password) VALUES ('Soporte', :'key'), ('Operador', 'operador');
