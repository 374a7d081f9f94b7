-- The example's table and the function that its ExecuteStoredProc call runs, in both databases.
CREATE TABLE IF NOT EXISTS customer (
    id serial PRIMARY KEY,
    name varchar(100) NOT NULL,
    created timestamp NOT NULL
);

CREATE OR REPLACE FUNCTION list_customers() RETURNS SETOF customer
    AS 'SELECT * FROM customer ORDER BY id' LANGUAGE sql;
