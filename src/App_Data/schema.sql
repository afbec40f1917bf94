-- The site's PostgreSQL schema, with the rows that the site starts from.

create table personal_data (
    id serial primary key,
    fullname text,
    email text unique,
    password text,
    phone numeric,
    alternate_no numeric,
    whatsapp_no numeric,
    address text,
    gender text,
    dob timestamp,
    referred_by text,
    login_counter numeric,
    status text,
    session_token text,
    profile_pic text,
    job_a text[],
    domain text[],
    skill text[]
);

create table education (
    id serial primary key,
    qualification text,
    course text,
    university text,
    pass_year numeric,
    score numeric,
    user_id integer
);

create table work_experience (
    id serial primary key,
    company_name text,
    disignation text,
    from_date timestamp,
    to_date timestamp,
    team text,
    description text,
    reporting_to text,
    contact numeric,
    user_id integer
);

create table token_table (
    id serial primary key,
    fullname text,
    email text,
    token_type text,
    initial_time text,
    processing_time text
);

create table enquiry_table (
    id serial primary key,
    name text,
    email text,
    phone_no numeric,
    message text
);

create table admin_table (
    id serial primary key,
    username text unique,
    pass text,
    session_token text
);

create table cyber_basic (
    id serial primary key,
    user_id numeric,
    name text,
    email text,
    approved numeric,
    generated_token text,
    count1 numeric,
    score1 text,
    done_on timestamp
);

create table digitalmarketing (
    id serial primary key,
    user_id numeric,
    name text,
    email text,
    approved numeric
);

create table quiz (
    id serial primary key,
    quiz_name text,
    question text,
    option1 text,
    option2 text,
    option3 text,
    option4 text,
    answer text
);

create table chat_table (
    id serial primary key,
    msg_from text,
    msg_to text,
    message text,
    msg_time timestamp,
    seen numeric
);

create table job_locations (id serial primary key, location text);
create table domains (id serial primary key, domain text);
create table skills (id serial primary key, skill text);

-- The admin "admin", password "Admin@2026", encrypted as the admin pages encrypt it.
insert into admin_table (username, pass) values ('admin', 'k5+WpxIb4p+Ps6j2UCLk2vm7d7E1J4dU4/WIb5Y9QzE=');

insert into job_locations (location) values ('Mumbai'), ('Delhi'), ('Bengaluru'), ('Pune');
insert into domains (domain) values ('Information Technology'), ('Finance'), ('Marketing');
insert into skills (skill) values ('C#'), ('SQL'), ('Networking'), ('Communication');

insert into quiz (quiz_name, question, option1, option2, option3, option4, answer) values
('cyber security', 'Which of these is the strongest password?', '123456', 'password', 'Tr0ub4dor&3xK!', 'qwerty', 'Tr0ub4dor&3xK!'),
('cyber security', 'What is phishing?', 'A fake message that asks for your data', 'A firewall rule', 'A backup method', 'A kind of antivirus', 'A fake message that asks for your data'),
('cyber security', 'What does two-factor authentication add?', 'A second proof of who you are', 'A longer password', 'A faster login', 'A new email address', 'A second proof of who you are'),
('cyber security', 'Which connection should you use for online banking?', 'Open public Wi-Fi', 'HTTPS on a trusted network', 'Any HTTP site', 'A shared computer', 'HTTPS on a trusted network');
